/*
 * Adds a ForEach over dictionary entries that passes each key and value to a handler as two
 * separate arguments.
 */
using System;
using System.Collections.Generic;

namespace PELRAVEL.EL.EncryptedContentManagement.EMAPIClient.Extensions;

public static class DictionaryExtensions
{
    public static void ForEach<T, TY>(this IDictionary<T, TY> dictionary, Action<T, TY> handler)
    {
        // Entries are visited in the dictionary's own enumeration order.
        foreach (var kv in dictionary)
        {
            handler(kv.Key, kv.Value);
        }
    }
}
