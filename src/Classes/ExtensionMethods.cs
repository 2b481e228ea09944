/*
 * Collects extension helpers used across the game: snapping a rotated direction to a grid axis,
 * random picks and in-place shuffles built on UnityEngine.Random, averaging tile centers into one
 * world point, scoring environment bonuses, and filtering or ranking cards by cost, type, set,
 * stickiness and id. The card helpers return new lists and leave their input untouched; Shuffle is
 * the only helper that reorders its argument.
 */
using System.Collections.Generic;
using System.Linq;
using CardSystem.Cards;
using Enums;
using GridSystem;
using ScriptableObjects.CardInfos;
using UnityEngine;

namespace Classes
{
    public static class ExtensionMethods
    {
        /* COORDINATE ROTATE */
        public static Vector2Int RotateVector2Int(this Vector2Int vector, float angle)
        {
            // Measures the angle of (y, -x), adds the degrees, then maps sin to x and cos to y and
            // snaps to whichever has the larger magnitude, with y winning an exact tie. Only
            // direction survives, so the result is always a unit axis vector. For example, (1,0)
            // at 0 degrees gives atan2(0,-1) = π, with sin ≈ 0 and cos = -1, so the result is
            // (0,-1). At 90 degrees sin becomes -1 and the result is (-1,0).
            var radiant = Mathf.Atan2(vector.y, -vector.x) + angle * Mathf.Deg2Rad;

            var x = Mathf.Sin(radiant);
            var z = Mathf.Cos(radiant);
            if (Mathf.Abs(x) > Mathf.Abs(z)) return new Vector2Int(Mathf.RoundToInt(x), 0);
            return new Vector2Int(0, Mathf.RoundToInt(z));
        }

        /// <summary>
        /// Same computation as above, for a float vector.
        /// </summary>
        public static Vector2Int RotateVector2Int(this Vector2 vector, float angle)
        {
            var radiant = Mathf.Atan2(vector.y, -vector.x) + angle * Mathf.Deg2Rad;

            var x = Mathf.Sin(radiant);
            var z = Mathf.Cos(radiant);
            if (Mathf.Abs(x) > Mathf.Abs(z)) return new Vector2Int(Mathf.RoundToInt(x), 0);
            return new Vector2Int(0, Mathf.RoundToInt(z));
        }
        
        /* LIST RANDOM */
        public static T PickRandom<T>(this List<T> list)
        {
            // The int Range excludes Count, so each index is equally likely. An empty list has no
            // valid index, and the indexer throws.
            return list[Random.Range(0, list.Count)];
        }
        
        /* MANY POSITION TO ONE POSITION */
        public static Vector3 GetCenterPositionOfArea(this List<Vector2Int> coordinates)
        {
            // Averages the x and z of each tile's world center and fixes y at 0, so tiles (0,0)
            // and (2,0) give the point midway between their centers. An empty list divides 0 by 0
            // and gives NaN components.
            var worldPositions = (from c in coordinates select GridMap.GetWorldPositionOfTileCenter(c.x, c.y)).ToList();
            var sumX = 0f;
            var sumZ = 0f;
            foreach (var worldPos in worldPositions)
            {
                sumX += worldPos.x;
                sumZ += worldPos.z;
            }
            return new Vector3(sumX / worldPositions.Count, 0, sumZ / worldPositions.Count);
        }
        
        /* SHUFFLE LIST */
        public static List<T> Shuffle<T>(this List<T> list)
        {
            // Shuffles in place with the Fisher-Yates method and returns the same list object so
            // calls can be chained. Stopping at the last index is enough, because the final slot
            // has only itself left to swap with.
            var count = list.Count;
            var last = count - 1;
            for (var i = 0; i < last; ++i)
            {
                // Int range excludes count, so r falls in i..count-1 and may equal i.
                var r = Random.Range(i, count);
                (list[i], list[r]) = (list[r], list[i]);
            }
            return list;
        }
        
        public static int TotalPopBonus(this IEnumerable<GridSystem.TileBonuses.TileBonus> bonuses)
        {
            // Reuses the sequence directly when it is already an array, so it is not enumerated
            // twice. The result is positive bonuses minus negative ones; for example, three
            // positive and one negative give 2.
            var tileBonuses = bonuses as GridSystem.TileBonuses.TileBonus[] ?? bonuses.ToArray();
            return tileBonuses.Count(b => b is GridSystem.TileBonuses.PositiveEnvironmentBonus) - tileBonuses.Count(b => b is GridSystem.TileBonuses.NegativeEnvironmentBonus);
        }

        /// <summary>
        /// Returns null for an empty or fully filtered list. Filtering builds a new list, so the
        /// caller's list is unchanged, and ties keep the earliest card because the comparison is
        /// strict.
        /// </summary>
        public static Card FindMostCheapestCard(this List<Card> cards, bool stickyIncluded = true)
        {
            if (!stickyIncluded) cards = cards.Where(c => !c.Sticky).ToList();
            if (cards.Count < 1) return null;
            Card returnCard = cards[0];
            for (int i = 1; i < cards.Count; i++)
            {
                var c = cards[i];
                if (returnCard.GetCost() > c.GetCost()) returnCard = c;
            }

            return returnCard;
        }
        
        /// <summary>
        /// Works like the cheapest-card search in reverse, keeping the first card with the highest
        /// cost; stickyIncluded has no default value here.
        /// </summary>
        public static Card FindMostExpensiveCard(this List<Card> cards, bool stickyIncluded)
        {
            if (!stickyIncluded) cards = cards.Where(c => !c.Sticky).ToList();
            if (cards.Count < 1) return null;
            Card returnCard = cards[0];
            for (int i = 1; i < cards.Count; i++)
            {
                var c = cards[i];
                if (returnCard.GetCost() < c.GetCost()) returnCard = c;
            }

            return returnCard;
        }
        
        public static List<CardInfo> FindCards(this IEnumerable<CardInfo> cardInfos, CardType type) => cardInfos.Where(c => c.CardType() == type).ToList();

        /// <summary>
        /// stickyInclude is matched exactly, so true returns only sticky infos and false returns
        /// only non-sticky ones, not all of them.
        /// </summary>
        public static List<CardInfo> FindCards(this IEnumerable<CardInfo> cardInfos, CardSet set, bool stickyInclude) => cardInfos.Where(c => c.cardSet == set && c.sticky == stickyInclude).ToList();
        public static List<CardInfo> FindCards(this IEnumerable<CardInfo> cardInfos, List<CardSet> sets, bool stickyInclude) => cardInfos.Where(c => c.sticky == stickyInclude && sets.Any(s => s.Equals(c.cardSet))).ToList();
        public static List<CardInfo> FindCards(this IEnumerable<CardInfo> cardInfos, CardType type, CardSet set) => cardInfos.Where(c => c.cardSet == set && c.CardType() == type).ToList();
        
        public static List<Card> FindCards(this IEnumerable<Card> cards, CardType type) => cards.Where(c => c.GetCardType() == type).ToList();
        public static List<Card> FindCardsExclude(this IEnumerable<Card> cards, CardType type) => cards.Where(c => c.GetCardType() != type).ToList();
        
        /// <summary>
        /// Uses the same exact sticky match as the CardInfo overloads.
        /// </summary>
        public static List<Card> FindCards(this IEnumerable<Card> cards, CardSet set, bool stickyInclude) => cards.Where(c => c.GetCardSet() == set && c.Sticky == stickyInclude).ToList();
        public static List<Card> FindCards(this IEnumerable<Card> cards, CardType type, CardSet set, bool stickyInclude) => cards.Where(c => c.GetCardSet() == set && c.GetCardType() == type && c.Sticky == stickyInclude).ToList();
        
        /// <summary>
        /// An id can match several cards, and no match gives an empty list.
        /// </summary>
        public static List<Card> FindCards(this IEnumerable<Card> cards, int id) => cards.Where(c => c.GetId() == id).ToList();
    }
}
