/*
 * Exposes the shared JsonHttpClient, a settable auth cookie and last server response time, and a
 * way to clear the client.
 */
using System;
using ralsaLio.Models;
using ServiceStack;

namespace ralsaLio.Api.Services
{
	public interface IMphHttpClientProvider
	{
		JsonHttpClient Client { get; }
		string AuthCookie { get; set; }
		DateTimeOffset? LastResponseServerTime { get; set; }

		void ClearClient();
	}
}
