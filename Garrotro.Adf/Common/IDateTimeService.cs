using System;

namespace Garrotro.Adf.Common
{
    /// <summary>
    /// Источник текущей даты и времени
    /// </summary>
    public interface IDateTimeService
    {
        DateTime Today { get; }

        DateTime Now { get; }
    }
}
