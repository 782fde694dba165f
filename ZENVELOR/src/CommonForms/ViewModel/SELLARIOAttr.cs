using System;

namespace ZENVELOR.CommonForms.ViewModel
{
    /// <summary>
    /// Column header of a report row property (WindowView).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SELLARIOAttr : Attribute
    {
        public string DisplayName { get; set; }
    }
}
