// Stand-in for UnityHTTP's HTTP.Request: a real HTTP request through System.Net.Http, run in the background; the game's coroutine waits on Send() until it is done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
	public class Request
	{
		static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

		readonly string uri;
		readonly byte[] body;
		readonly Dictionary<string, string> headers;
		volatile bool done;

		// Seconds before the request fails with a timeout.
		public float timeout = 30f;
		public Response response { get; private set; }
		public Exception exception { get; private set; }

		public bool isDone
		{
			get { return done; }
		}

		// A form makes a POST of the form's fields.
		public Request(string uri, WWWForm form)
		{
			this.uri = uri;
			body = form.data;
			headers = form.headers;
		}

		// Starts the request and gives what a coroutine yields on until it is done.
		public CustomYieldInstruction Send()
		{
			Task.Run(Run);
			return new UntilDone(this);
		}

		class UntilDone : CustomYieldInstruction
		{
			readonly Request request;

			public UntilDone(Request request)
			{
				this.request = request;
			}

			public override bool keepWaiting
			{
				get { return !request.isDone; }
			}
		}

		async Task Run()
		{
			try
			{
				HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, uri);
				if (body != null)
				{
					message.Content = new ByteArrayContent(body);
					foreach (KeyValuePair<string, string> header in headers)
						message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
				using (CancellationTokenSource cancel = new CancellationTokenSource(TimeSpan.FromSeconds(timeout)))
				using (HttpResponseMessage answer = await client.SendAsync(message, cancel.Token))
				{
					response = new Response(await answer.Content.ReadAsStringAsync(cancel.Token));
				}
			}
			catch (Exception e)
			{
				exception = e;
			}
			done = true;
		}
	}
}
