/*
 * Builds random names for people, fantasy characters, pets and comic figures by drawing entries
 * from fixed read-only word arrays through Pick. Pick draws with UnityEngine.Random, so once the
 * generator is seeded the same calls give the same names. Methods that take a Gender pass it to
 * IsMale, which turns Both into a fresh coin flip on each call. Real, pet and fantasy last names
 * come from one draw or two joined draws, while fantasy first names are built from two or three
 * parts. No state is kept between calls, so they can come in any order.
 */
using UnityEngine;

/// <summary>
/// Random names from short word lists. Gender picks the list for first names; Both picks either.
/// </summary>
public static class NameGenerator
{
    /// <summary>
    /// Order matches NameGenerationTest.SetGender.
    /// </summary>
    public enum Gender { Both, Male, Female }

    /// <summary>
    /// Order matches NameGenerationTest.SetNameType.
    /// </summary>
    public enum NameType { Real, Fantasy, Dog, Cat, Bird, Fish, Reptile, Animal, Silly }

    static readonly string[] realMale = { "James", "John", "Robert", "Michael", "David", "Thomas", "Daniel", "Samuel" };
    static readonly string[] realFemale = { "Mary", "Linda", "Sarah", "Emma", "Olivia", "Grace", "Alice", "Julia" };
    static readonly string[] realLast = { "Smith", "Johnson", "Brown", "Taylor", "Miller", "Wilson", "Clark", "Walker" };

    static readonly string[] fantasyStart = { "Ael", "Bran", "Cor", "Dra", "El", "Fen", "Gal", "Thal" };
    static readonly string[] fantasyMiddle = { "a", "e", "i", "o", "ar", "en", "il", "or" };
    static readonly string[] fantasyMaleEnd = { "dor", "gar", "mir", "ric", "thas", "wyn" };
    static readonly string[] fantasyFemaleEnd = { "dra", "lia", "ne", "ra", "wen", "yth" };
    static readonly string[] fantasyLastStart = { "Storm", "Iron", "Shadow", "Silver", "Frost", "Oak" };
    static readonly string[] fantasyLastEnd = { "blade", "helm", "wood", "song", "vale", "fall" };

    static readonly string[] dogs = { "Rex", "Buddy", "Max", "Bella", "Rocky", "Daisy" };
    static readonly string[] cats = { "Whiskers", "Tiger", "Luna", "Oliver", "Mittens", "Cleo" };
    static readonly string[] birds = { "Tweety", "Kiwi", "Polly", "Sunny", "Pip", "Skye" };
    static readonly string[] fish = { "Bubbles", "Finn", "Nemo", "Goldie", "Splash", "Gill" };
    static readonly string[] reptiles = { "Spike", "Scales", "Ziggy", "Rango", "Shelly", "Draco" };

    static readonly string[] sillyFirst = { "Captain", "Sir", "Professor", "Lady", "Doctor", "Baron" };
    static readonly string[] sillyFirstEnd = { "Wiggles", "Noodle", "Pickles", "Fluffy", "Snorts", "Bonkers" };
    /// <summary>
    /// "Von " keeps a trailing space, so it gives two words such as "Von socks", while the other
    /// starts join directly, as in "Mcpants".
    /// </summary>
    static readonly string[] sillyLastStart = { "Mc", "Von ", "Fuzzy", "Wobble", "Bumble", "Snickle" };
    static readonly string[] sillyLastEnd = { "pants", "bottom", "fritz", "whistle", "doodle", "socks" };

    static string Pick(string[] list)
    {
        // The int Range excludes its maximum, so for an 8-entry list the index runs from 0 to 7.
        return list[Random.Range(0, list.Length)];
    }

    static bool IsMale(Gender gender)
    {
        // Male is always true and Female always false; with Both, Range(0, 2) yields 0 or 1, so
        // about half the calls pick the male list.
        return gender == Gender.Male || (gender == Gender.Both && Random.Range(0, 2) == 0);
    }

    public static string RealFirstName(Gender gender)
    {
        return Pick(IsMale(gender) ? realMale : realFemale);
    }

    public static string RealLastName()
    {
        return Pick(realLast);
    }

    /// <summary>
    /// Joins a start, an optional middle and an ending chosen by gender; apostrophe puts one between
    /// the start and the rest.
    /// </summary>
    public static string FantasyName(Gender gender, bool threeParts, bool apostrophe)
    {
        string name = Pick(fantasyStart);
        // The apostrophe goes in before the middle part, so it always sits right after the start:
        // "Ael" + "'" + "o" + "dor" gives "Ael'odor", and without threeParts, "Ael'dor".
        if (apostrophe)
            name += "'";
        if (threeParts)
            name += Pick(fantasyMiddle);
        // The gender coin for Both is drawn after the start and middle, so with a fixed seed,
        // changing threeParts also changes which ending list is chosen.
        return name + Pick(IsMale(gender) ? fantasyMaleEnd : fantasyFemaleEnd);
    }

    public static string FantasyLastName()
    {
        return Pick(fantasyLastStart) + Pick(fantasyLastEnd);
    }

    public static string AnimalNameDog() { return Pick(dogs); }
    public static string AnimalNameCat() { return Pick(cats); }
    public static string AnimalNameBird() { return Pick(birds); }
    public static string AnimalNameFish() { return Pick(fish); }
    public static string AnimalNameReptile() { return Pick(reptiles); }

    public static string AnimalNameAll()
    {
        // The kind is drawn first and then a name within it, so each of the five kinds is equally
        // likely; each list has six names here, so every name is too.
        string[][] all = { dogs, cats, birds, fish, reptiles };
        return Pick(all[Random.Range(0, all.Length)]);
    }

    public static string SillyFirstName()
    {
        // A title, a space and a word, for example "Captain Noodle".
        return Pick(sillyFirst) + " " + Pick(sillyFirstEnd);
    }

    public static string SillyLastName()
    {
        return Pick(sillyLastStart) + Pick(sillyLastEnd);
    }
}
