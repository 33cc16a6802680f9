/*
 * Gives each request a correlation id, taken from the request header or a new GUID, stores it in
 * HttpContext.Items, echoes it in the response header and pushes it as a log property around the
 * rest of the pipeline.
 */
using Microsoft.AspNetCore.Http;
using System;
using System.Threading.Tasks;

namespace PELRAVEL.EL.Logger.Middleware
{
	internal class CorrelationIdMiddleware
	{
		private readonly RequestDelegate _next;

		public CorrelationIdMiddleware(RequestDelegate next)
		{
			_next = next;
		}

		public async Task Invoke(HttpContext context)
		{
			var correlationId = GetOrGenerateCorrelationId(context);

			context.Items["x-pelravel-correlation-id"] = correlationId;
			// OnStarting defers the header write to the moment the response starts, since headers
			// cannot be changed after that.
			context.Response.OnStarting(_ =>
			{
				context.Response.Headers.Add("x-pelravel-correlation-id", correlationId);
				return Task.CompletedTask;
			}, context);

			using var elLogContext = ELLogContext.SetCorrelationId(correlationId);

			await _next(context);
		}

		internal static string GetOrGenerateCorrelationId(HttpContext context)
		{
			context.Request.Headers.TryGetValue("x-pelravel-correlation-id", out var correlationId);

			// A missing or empty header yields a fresh GUID; several header values are converted
			// to one comma-joined string.
			if (string.IsNullOrEmpty(correlationId))
			{
				correlationId = Guid.NewGuid().ToString();
			}

			return correlationId;
		}
	}
}
