/*
 * Parameter-type shape with Guid LayoutId and OptionSourceId. Unlike DynamicParameterModel,
 * IsEditable here is a string, and Values stays null until assigned.
 */
using System;
using System.Collections.Generic;

namespace Simplex.Common.Web.Infrastructure.Models
{
    public class FillInParameterTypeModel
    {
        public FillInParameterTypeModel()
        {
        }

        public Guid Id { get; set; }

        public List<DynamicParameterAvailableValueModel> Values { get; set; }

        public string Name { get; set; }

        public string IsEditable { get; set; }

        public Guid LayoutId { get; set; }

        public Guid OptionSourceId { get; set; }

        public string DefaultValue { get; set; }
    }
}
