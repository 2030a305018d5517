// Stand-in for Polyglot's Language enum (column order of Polyglot's master sheet; the values are stored as ints in
// the game's JSON data) and LanguageDirection.
namespace Polyglot
{
    public enum Language
    {
        English,
        French,
        Spanish,
        German,
        Italian,
        Portuguese_Brazil,
        Portuguese,
        Russian,
        Greek,
        Turkish,
        Danish,
        Norwegian,
        Swedish,
        Dutch,
        Polish,
        Finnish,
        Japanese,
        Simplified_Chinese,
        Traditional_Chinese,
        Korean,
        Czech,
        Hungarian,
        Romanian,
        Thai,
        Bulgarian,
        Hebrew,
        Arabic,
        Bosnian
    }

    public enum LanguageDirection
    {
        LeftToRight,
        RightToLeft
    }
}
