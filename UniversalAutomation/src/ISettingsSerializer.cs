/*
 * Declares a conversion of Settings to a string and back again.
 */
namespace UniversalAutomation
{
    public interface ISettingsSerializer
    {
        string Serialize(Settings settings);
        Settings Deserialize(string value);
    }
}
