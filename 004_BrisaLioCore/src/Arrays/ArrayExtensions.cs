/*
 * Adds splitting helpers for arrays and lists. ToChunks lazily yields consecutive groups of size
 * elements, and ToSquare2D copies elements row by row into a two-dimensional array with size
 * columns. The array and IList overloads use the same logic.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrisaLio.Core.Arrays
{
    public static class ArrayExtensions
    {
        public static IEnumerable<IEnumerable<T>> ToChunks<T>(this T[] array, int size)
        {
            // The float division rounds the chunk count up: 10 elements with size 4 give 2.5, so i
            // runs from 0 to 2 and the chunks hold 4, 4 and 2 elements.
            for (var i = 0; i < (float)array.Length / size; i++)
            {
                yield return array.Skip(i * size).Take(size);
            }
        }

        public static IEnumerable<IEnumerable<T>> ToChunks<T>(this IList<T> list, int size)
        {
            for (var i = 0; i < (float)list.Count / size; i++)
            {
                yield return list.Skip(i * size).Take(size);
            }
        }

        public static T[,] ToSquare2D<T>(this T[] array, int size)
        {
            // The row count is the rounded-up quotient, so 10 elements with size 4 make a 3 by 4
            // array whose last two cells keep default(T).
            T[,] result = new T[(int)Math.Ceiling((double)array.Length / size), size];
            for (var i = 0; i < (float)array.Length / size; i++)
            {
                for (var j = 0; j < size; j++)
                {
                    var index = i * size + j;
                    if (index < array.Length)
                    {
                        result[i, j] = array[index];
                    }
                }
            }

            return result;
        }

        public static T[,] ToSquare2D<T>(this IList<T> list, int size)
        {
            T[,] result = new T[(int)Math.Ceiling((double)list.Count / size), size];
            for (var i = 0; i < (float)list.Count / size; i++)
            {
                for (var j = 0; j < size; j++)
                {
                    var index = i * size + j;
                    if (index < list.Count)
                    {
                        result[i, j] = list[index];
                    }
                }
            }

            return result;
        }

    }
}
