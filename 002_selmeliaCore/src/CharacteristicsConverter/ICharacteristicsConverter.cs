/*
 * Identifies a converter by the UUID of the characteristic it handles.
 */
namespace selmelia.Core.CharacteristicsConverter
{
    public interface ICharacteristicsConverter
    {
        string CharacteristicUuid { get; }
    }
}
