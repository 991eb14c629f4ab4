/*
 * Holds one OptionValue with its OptionValueI18N, default and obsolete flags and SortValue, keyed
 * by the Id and ParameterTypeId Guids.
 */
using System;

namespace Simplex.Common.Web.Infrastructure.Models
{
    public class ParameterOptionRegistryModel
    {
        public Guid Id { get; set; }

        public Guid ParameterTypeId { get; set; }

        public string OptionValue { get; set; }

        public string OptionValueI18N { get; set; }

        public bool IsDefault { get; set; }

        public bool IsObsolete { get; set; }

        public int SortValue { get; set; }
    }
}
