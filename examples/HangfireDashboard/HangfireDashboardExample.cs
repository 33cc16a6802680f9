// Example: the Hangfire dashboard of PELRAVEL.EL.Hangfire.Extensions behind its default authorization (user-id
// cookie, IP allow-list, TOTP code), on in-memory storage, in a host on 127.0.0.1 that this example starts, calls and stops.
using Hangfire;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using OtpNet;
using PELRAVEL.EL.Hangfire.Extensions;
using PELRAVEL.EL.Hangfire.Extensions.Settings;

namespace Examples.HangfireDashboard;

public static class HangfireDashboardExample
{
    /// <summary>Status codes of: no cookie; a user-id cookie without a code; the cookie with the current TOTP code.</summary>
    public static async Task<int[]> RunAsync()
    {
        var builder = WebApplication.CreateBuilder();
        builder.Configuration.AddJsonFile(Path.Combine(AppContext.BaseDirectory, "HangfireDashboard.json"));
        builder.WebHost.UseUrls(builder.Configuration["Urls"]);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var authorization = new DashboardAuthorizationSettings(builder.Configuration["Dashboard:AllowedNetworks"], builder.Configuration["Dashboard:TotpSecret"]);
        builder.Services.AddHangfire(configuration => configuration.UseInMemoryStorage());
        builder.Services.AddDefaultDashboardAuthorization(authorization);

        await using var app = builder.Build();
        app.UseRouting();
        app.ConfigureHangfireDashboard(app.Services, new DashboardSettings(builder.Configuration["Dashboard:Title"]));
        await app.StartAsync();

        using var client = new HttpClient(new HttpClientHandler { UseCookies = false }) { BaseAddress = new Uri(app.Urls.First()) };
        var userId = Guid.NewGuid().ToString();
        var totp = new Totp(Base32Encoding.ToBytes(authorization.TotpSecret));
        int[] codes =
        [
            await GetStatus(client, "hf-dashboard", null),
            await GetStatus(client, "hf-dashboard", userId),
            await GetStatus(client, $"hf-dashboard?otp={await CurrentCode(totp)}", userId)
        ];
        await app.StopAsync();
        return codes;
    }

    /// <summary>The current code, taken early enough in its 30-second step that the server checks it in the same step.</summary>
    private static async Task<string> CurrentCode(Totp totp)
    {
        if (totp.RemainingSeconds() < 5)
            await Task.Delay(TimeSpan.FromSeconds(totp.RemainingSeconds() + 1));
        return totp.ComputeTotp();
    }

    private static async Task<int> GetStatus(HttpClient client, string path, string userId)
    {
        using var request = new HttpRequestMessage(HttpMethod.Get, path);
        if (userId != null)
            request.Headers.Add("Cookie", $"userid={userId}");
        using var response = await client.SendAsync(request);
        return (int)response.StatusCode;
    }
}
