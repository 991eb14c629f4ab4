/*
 * Fetches user claims from the identity server's userInfo endpoint, using a web client built for
 * the caller's token type and access token with a 30-second timeout. Construction registers the
 * service as the container's IAuthenticationWebService instance, and each call resolves a fresh
 * client factory from that container.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http;
using System.Threading;
using Senticode.Base;
using Senticode.Base.Interfaces;
using Senticode.Base.Services;
using Simplex.Common.Interfaces.Services.Web;
using Simplex.Common.Interfaces.Services.Web.Staff;
using Unity;

namespace Simplex.Mobile.WebClientModule.Services
{
    public class AuthenticationWebService : ServiceBase, IAuthenticationWebService
    {
        private readonly IUnityContainer _container;

        public AuthenticationWebService(IUnityContainer container)
        {
            // RegisterInstance returns the same container, so the field is set only after this
            // object becomes the registered instance.
            _container = container.RegisterInstance<IAuthenticationWebService>(this);
        }

        public override IResult Initialize()
        {
            return Initialize(() => { });
        }

        public override IResult Release()
        {
            return Release(() => { });
        }

        public async System.Threading.Tasks.Task<JwtPayload> GetInfo(string tokenType, string accessToken, CancellationToken cancellationToken = default(CancellationToken))
        {
            using IWebClient webClient = _container.Resolve<IWebClientFactory>().GetClient(tokenType, accessToken,
                TimeSpan.FromSeconds(30));

            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get,
                "/identity/connect/userInfo");
            using HttpResponseMessage response =
                await webClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            // A failed status returns null instead of throwing, so callers must check for null.
            if (response.IsSuccessStatusCode)
            {
                return JwtPayload.Deserialize(await response.Content.ReadAsStringAsync());
            }

            return null;
        }
    }
}
