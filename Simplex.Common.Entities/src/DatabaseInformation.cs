using System;
using Senticode.Base.Interfaces;
using Simplex.Common.Interfaces.Models;

namespace Simplex.Common.Entities
{
    /// <summary>
    /// The local database's record of the server database; Id is its primary key.
    /// </summary>
    public class DatabaseInformation : IUniqueEntity, IDatabaseInformation
    {
        public Guid Id { get; set; }
        public string DatabaseName { get; set; }
        public string HiddenColumns { get; set; }
        public string LastDeleteDateTime { get; set; }
    }
}
