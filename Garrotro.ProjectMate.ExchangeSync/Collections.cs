using System.Collections.Generic;

namespace Garrotro.ProjectMate.ExchangeSync
{
    public class ProjectMateCourtMeetingCollection : List<ProjectMateCourtMeeting>
    {
    }

    public class ProjectMateMeetingRequestCollection : List<ProjectMateMeetingRequest>
    {
    }

    public class ExchangeLinkCollection : List<ExchangeLink>
    {
        /// <summary>
        /// Удаляет связи объекта ProjectMate с указанным идентификатором
        /// </summary>
        public void Remove(int id)
        {
            RemoveAll(link => link.Id == id);
        }
    }

    // Типы, которые называют только сигнатуры заглушек тестов (контакты, записи времени,
    // изменения): синхронизация этих объектов здесь не выполняется.
    public class ProjectMateContact { }
    public class ProjectMateContactCollection : List<ProjectMateContact> { }
    public class ProjectMateAppointment { }
    public class ProjectMateAppointmentCollection : List<ProjectMateAppointment> { }
    public class ProjectMateItemChange { }
    public class ExchangeAppointment { }
    public class ExchangeContact { }
}
