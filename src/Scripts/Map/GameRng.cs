/*
 * Wraps one System.Random that every caller shares. ReseedFromTime replaces it with one seeded
 * from the clock and returns that seed.
 */
using System;
using System.Collections.Generic;

// One seeded random source for the whole run (map, deck, carousel, events, artifacts)
public static class GameRng
{
    private static Random rng = new Random();

    public static int ReseedFromTime()
    {
        // Masking with int.MaxValue keeps the low 31 bits of the ticks, so the seed is never
        // negative.
        int seed = (int)(DateTime.Now.Ticks & int.MaxValue);
        rng = new Random(seed);
        return seed;
    }

    public static int Next(int maxExclusive) => rng.Next(maxExclusive);

    public static double NextDouble() => rng.NextDouble();

    public static void Shuffle<T>(IList<T> list)
    {
        // Fisher-Yates in place: each position from the end swaps with a random position at or
        // before it, so every order is equally likely.
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = rng.Next(i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }
    }
}
