/*
 * Carries Login, LoginProviderName and AccessToken strings, each null until set.
 */
namespace Simplex.Common.Web.Infrastructure.Models
{
    public class ExternalRegisterModel
    {
        public ExternalRegisterModel()
        {
        }

		public string Login { get; set; }

        public string LoginProviderName { get; set; }

		public string AccessToken { get; set; }
    }
}
