/*
 * Finds the smallest list element with a single linear scan using CompareTo.
 */
using System;
using System.Collections.Generic;

namespace Sollano.Framework.Core {
    public class CompareUtil<T> where T: IComparable<T> {
        public static T Min(List<T> numbers) {
            // An empty list throws here.
            T min = numbers[0];
            foreach(T test in numbers) {
                // Strict comparison keeps the earliest of equal minima.
                if(min.CompareTo(test) > 0) {
                    min = test;
                }
            }
            return min;
        }
    }
}
