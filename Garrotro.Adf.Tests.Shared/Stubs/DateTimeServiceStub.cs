/*
 * IDateTimeService whose Today and Now return whatever a test assigns.
 */
using System;
using Garrotro.Adf.Common;

namespace Garrotro.Adf.Tests.Shared.Stubs
{
    public class DateTimeServiceStub: IDateTimeService
    {

        public DateTime Today { get; set; }

        public DateTime Now { get; set; }
    }
}
