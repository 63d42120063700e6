/*
 * Lists live view layouts numbered from one, so default(LiveViewStyleEnum) matches no member.
 */
namespace selmelia.Core.Enums
{
    public enum LiveViewStyleEnum
    {
        LiveStyleOneBigTwoSmall = 1,

        LiveStyleOneBig = 2
    }
}
