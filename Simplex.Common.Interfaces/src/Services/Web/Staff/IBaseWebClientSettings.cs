/*
 * Service address held both as a Uri and as a string.
 */
using System;

namespace Simplex.Common.Interfaces.Services.Web.Staff
{
	public interface IBaseWebClientSettings
	{
		Uri WebServiceAddress { get; set; }

		string WebServiceAddressString { get; set; }
	}
}
