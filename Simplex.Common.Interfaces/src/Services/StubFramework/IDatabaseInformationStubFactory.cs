/*
 * Produces a default set of database information entries for use as a database stub.
 */
using System.Collections.Generic;
using Simplex.Common.Interfaces.Models;

namespace Simplex.Common.Interfaces.Services.StubFramework
{
	public interface IDatabaseInformationStubFactory
	{
		IEnumerable<IDatabaseInformation> CreateDefaultDatabaseInformationDbStub();
	}
}
