using System;
using System.Collections.Generic;

namespace QuaraNo.Cms.Portal.Test
{
    /// <summary>
    /// The values of the element test bench: one property per kind of form element.
    /// </summary>
    public class CmsElementTestModel
    {
        public enum CmsElementFieldTest
        {
            Value1 = 1,
            Value2 = 2,
            Value3 = 3,
            Value99 = 99
        }

        public int? SerializedID { get; set; }
        public DateTime? FilledDate { get; set; }
        public DateTime? FilledWithTimeDate { get; set; }
        public TimeSpan? FilledTime { get; set; }
        public DateTime? EmptyDate { get; set; }
        public bool? SomeCheckSetsRequired { get; set; }
        public List<CmsElementFieldTest> CheckboxList { get; set; }
        public List<CmsElementTestScheduleModel> Schedule { get; set; }

        public int? iValue { get; set; }
        public uint? uiValue { get; set; }
        public float? fValue { get; set; }
        public double? dValue { get; set; }
        public decimal? dcValue { get; set; }
        public short? sValue { get; set; }
        public bool? boolValue { get; set; }
        public DateTime? dtValue { get; set; }
        public float? SomeCurrency { get; set; }

        /// <summary>
        /// FilledWithTimeDate after a round trip through the test table, and as sent.
        /// </summary>
        public DateTime? TestDateDatabase { get; set; }
        public string TestValue { get; set; }
    }
}
