/*
 * Declares one operation that sets the description of a given Schedule.
 */
namespace UniversalAutomation
{
    public interface IScheduleDescriptionService
    {
        void SetDescription(Schedule schedule);
    }
}
