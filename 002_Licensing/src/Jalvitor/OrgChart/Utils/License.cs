/*
 * Holds a license's type and remaining days and derives validity from them, after the static
 * constructor runs the component-model license check.
 */
using System;
using System.ComponentModel;
using Licensing;

namespace Jalvitor.OrgChart.Utils
{
    [LicenseProvider(typeof(CipherLicenseProvider))]
    public class License
    {
        static License()
        {
            // A rejecting provider throws here, which makes every later use of License fail.
            System.ComponentModel.LicenseManager.Validate(typeof(License));
        }

        public LicenseType Type { get; set; }

        public int RemainingDays { get; set; }

        public bool IsValid
        {
            // Only trials expire: a Trial with 0 days is invalid, while any other type is valid
            // whatever RemainingDays holds.
            get { return Type != LicenseType.Trial || RemainingDays > 0; }
        }

        public bool IsTrial
        {
            get { return Type == LicenseType.Trial; }
        }
    }
}
