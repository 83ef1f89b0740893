// Stand-in for ModernHttpClient (not served here): NativeMessageHandler hands each request on to
// .NET's own HttpClientHandler and ends it when Timeout runs out.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
        public TimeSpan? Timeout { get; set; }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                if (Timeout.HasValue)
                {
                    timeout.CancelAfter(Timeout.Value);
                }

                return await base.SendAsync(request, timeout.Token).ConfigureAwait(false);
            }
        }
    }
}
