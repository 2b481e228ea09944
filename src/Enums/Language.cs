/*
 * Declares languages; English to Chinese are fixed 0 to 4, then TChinese is 5 and Other is 12.
 */
namespace Enums
{
    public enum Language
    {
        English = 0,
        Turkish = 1,
        German = 2,
        French = 3,
        Chinese = 4,
        TChinese,
        Korean,
        Spanish,
        Russian,
        Ukrainian,
        Japanese,
        Portuguese,
        Other
    }
}
