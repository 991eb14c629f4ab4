/*
 * Property bag for a parameter: a Guid identity, a list of DynamicParameterAvailableValueModel
 * entries, an edit setting, formula, dependent and parent fields, and a sort order. It has no
 * logic.
 */
using System;
using System.Collections.Generic;
using Simplex.Common.Interfaces.Enums;

namespace Simplex.Common.Web.Infrastructure.Models
{
    public class DynamicParameterModel
    {
        public DynamicParameterModel()
        {
        }

        public Guid Id { get; set; }

        /// <summary>
        /// Stays null until assigned, since the empty constructor creates no list.
        /// </summary>
        public List<DynamicParameterAvailableValueModel> Values { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Holds an EditOptions value, not a bool, despite the Is prefix.
        /// </summary>
        public EditOptions IsEditable { get; set; }

        public string Layout { get; set; }

        public string DefaultValue { get; set; }

        public Guid? ParentTypeId { get; set; }

        public Guid? ParentValueId { get; set; }

        public Guid? Linked { get; set; }

        public bool Shared { get; set; }

        public string Formula { get; set; }

        public string DependentName { get; set; }

        public string DependentFormula { get; set; }

        public string Description { get; set; }

        public string DependentDescription { get; set; }

        public int SortValue { get; set; }
    }
}
