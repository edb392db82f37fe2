/*
 * Exception subclass passing only its message to the base Exception.
 */
using System;

namespace Jalvitor.OrgChart.Exceptions
{
    public class OrgChartDataProviderException : Exception
    {
        public OrgChartDataProviderException(String message) : base(message)
        {

        }
    }
}
