/*
 * Gives diagnostic code public read access to the appointment behind an Exchange meeting request,
 * built either from an existing appointment or from an Exchange service.
 */
using Garrotro.ProjectMate.ExchangeSync;
using Microsoft.Exchange.WebServices.Data;

namespace Garrotro.ProjectMate.ExchangeDiagnosticTool
{
    /// <summary>
    /// Exposes the base class's Native appointment publicly for debugging.
    /// </summary>
    internal class ExchangeMeetingRequestDebug : ExchangeMeetingRequest
    {
        /// <summary>
        /// Declared with new, so it hides rather than overrides, and callers holding the object as
        /// the base type still reach the base member.
        /// </summary>
        public new Appointment Native
        {
            get
            {
                return base.Native;
            }
        }

        public ExchangeMeetingRequestDebug(Appointment native) : base(native)
        {
        }

        public ExchangeMeetingRequestDebug(ExchangeService service) : base(service)
        {
        }
    }
}
