/*
 * Client settings beyond the address: last update time, chosen scan method and a nullable last
 * delete time.
 */
using System;
using Simplex.Common.Interfaces.Enums;


namespace Simplex.Common.Interfaces.Services.Web.Staff
{
	public interface IWebClientSettings : IBaseWebClientSettings
	{
		DateTime LastUpdateTime { get; set; }

		ScanMethod ScanMethod { get; set; }

		DateTime? LastDeleteTime { get; set; }
	}
}
