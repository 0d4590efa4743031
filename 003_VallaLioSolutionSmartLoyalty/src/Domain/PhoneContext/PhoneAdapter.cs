/*
 * Maps a telephone company to its DTO with the generic adapter from TypeAdapterFactory, rather
 * than field by field.
 */
using VallaLio.Seed.Adapter;
using VallaLio.Solution.SmartLoyalty.Service.BaseDto;

namespace VallaLio.Solution.SmartLoyalty.Domain.PhoneContext
{
    public static class PhoneAdapter
    {
        public static TelcoDto AdaptToTelcoDto(Telco telco)
        {
            return TypeAdapterFactory.CreateTypeAdapter().Adapt<TelcoDto>(telco);
        }
    }
}
