/*
 * Extends the field set of DynamicParameterModel without inheriting from it. It uses a Guid
 * LayoutId instead of a Layout string and adds NameI18N, OptionSourceId, SensorType and
 * DependentNameI18N, with no constructor logic or validation.
 */
using System;
using System.Collections.Generic;
using Simplex.Common.Interfaces.Enums;

namespace Simplex.Common.Web.Infrastructure.Models
{
    public class ParameterTypeModel
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string NameI18N { get; set; }

        public Guid OptionSourceId { get; set; }

        public Guid LayoutId { get; set; }

        /// <summary>
        /// Holds an EditOptions value, as in DynamicParameterModel, while FillInParameterTypeModel
        /// uses a string.
        /// </summary>
        public EditOptions IsEditable { get; set; }

        /// <summary>
        /// Null until assigned, because nothing here creates the list.
        /// </summary>
        public List<DynamicParameterAvailableValueModel> Values { get; set; }

        public string DefaultValue { get; set; }

        public Guid? ParentTypeId { get; set; }

        public Guid? ParentValueId { get; set; }

        public string SensorType { get; set; }

        public Guid? Linked { get; set; }

        public bool Shared { get; set; }

        public string Formula { get; set; }

        public string DependentName { get; set; }

        public string DependentNameI18N { get; set; }

        public string DependentFormula { get; set; }

        public string Description { get; set; }

        public string DependentDescription { get; set; }

        public int SortValue { get; set; }
    }
}
