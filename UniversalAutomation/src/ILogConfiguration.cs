/*
 * Declares a single step that applies logging configuration from a Settings object.
 */
namespace UniversalAutomation {
    public interface ILogConfiguration {
        void Configure(Settings settings);
    }
}
