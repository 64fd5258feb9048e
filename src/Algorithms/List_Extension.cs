/*
 * Adds extension methods to List<T>: in-place sorting by a key picked from each element, ascending
 * or descending, plus helpers that build a list from arguments, grow or shrink a list to a set
 * count, and shuffle it in place. Both sort helpers pass List.Sort a comparison that runs the
 * selector on both elements and compares the keys with Comparer<TValue>.Default, so any key type
 * that default comparer handles works without extra setup. A nested sample class and a private
 * test method show the sort helpers on random data.
 */
using System.Linq;
using System.Collections.Generic;
using System;

namespace Algorithms
{
	public static class SortList
    {
        #region 簡易排序
        /// <summary>
        /// The selector runs on both elements for every comparison, so it is called many times per
        /// sort. List.Sort is not stable, so elements with equal keys may change their relative
        /// order.
        /// </summary>
        public static void Sort<TSource, TValue>(this List<TSource> source, Func<TSource, TValue> selector)
        {
            var comparer = Comparer<TValue>.Default;
            source.Sort((x, y) => comparer.Compare(selector(x), selector(y)));
        }
        #endregion

        #region 反向排序
        public static void SortDescending<TSource, TValue>(this List<TSource> source, Func<TSource, TValue> selector)
        {
            var comparer = Comparer<TValue>.Default;
            // Swapping x and y in the call reverses the order. For example, keys 3 and 7 give
            // Compare(7, 3) > 0, so the element with 7 comes first.
            source.Sort((x, y) => comparer.Compare(selector(y), selector(x)));
        }
        #endregion

        #region 範例
        class Foo
        {
            private int m_Bar;
            private string m_Name = string.Empty;

            public int Bar
            {
                get { return m_Bar; }
                set { m_Bar = value; }
            }

            public string Name
            {
                get { return m_Name; }
                set { m_Name = value; }
            }

            public override string ToString()
            {
                return string.Format("({0}, {1})", Bar, Name);
            }
        }

        static void Test()
        {
            // 灌一堆測試資料
            Random random = new Random(Guid.NewGuid().GetHashCode());
            List<Foo> foo = new List<Foo>();
            for (int i = 0; i < 10; i++)
            {
                // 隨機給個整數
                Foo bar = new Foo();
                bar.Bar = random.Next(1, 10000);

                // 隨機產生 5 個大寫英文字母
                System.Text.StringBuilder b = new System.Text.StringBuilder();
                for (int j = 0; j < 5; j++)
                {
                    // 26 * NextDouble() lies in [0, 26); adding 65 and flooring gives 65..90, the
                    // codes of 'A'..'Z'.
                    char ch = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * random.NextDouble() + 65)));
                    b.Append(ch);
                }
                bar.Name = b.ToString();

                foo.Add(bar);
            }

            // 來試試!!
            Sort(foo, f => f.Bar);
            SortDescending(foo, f => f.Bar);
            Sort(foo, f => f.Name);
            SortDescending(foo, f => f.Name);
        }
        #endregion
        
    }
	
	public static class ListExtension
	{
		public static List<T> Combine<T>(params T[] parameters)
		{
			// Setting the capacity to the argument count up front lets the adds run without
			// reallocating.
			List<T> list = new List<T>(parameters.Length);
			foreach (T param in parameters)
				list.Add(param);
			return list;
		}
		
		public static void Resize<T>(this List<T> list, int sz, T c) 
		{
			int cur = list.Count;
			// Example with Count 5: sz 3 removes indices 3 and 4, sz 8 appends three copies of c,
			// and sz 5 does nothing. A negative sz makes RemoveRange throw
			// ArgumentOutOfRangeException.
			if(sz < cur)
				list.RemoveRange(sz, cur-sz);
			else if(sz > cur) 
			{
				if(sz > list.Capacity)//this bit is purely an optimisation, to avoid multiple automatic capacity changes.
					list.Capacity = sz;
				// When c is a reference, every appended slot refers to the same object.
				list.AddRange(Enumerable.Repeat(c, sz - cur));
			}
		}
		public static void Resize<T>(this List<T> list, int sz) where T : new() 
		{
			// Only one new T() is made and passed on, so for a class type all added slots share
			// that one instance.
			Resize(list, sz, new T());
		}
		
		/// <summary>
		/// This is a Fisher–Yates shuffle. n walks down from the last index, and each slot n is
		/// swapped with a random index in [0, n]. Lists with 0 or 1 elements are left unchanged.
		/// </summary>
		public static void Shuffle<T>(this List<T> list)  
		{  
		    System.Random rnd = new System.Random();
		    
		    var n = list.Count;  
		    while (n > 1) 
		    {  
		        n--;  
		        // Next(n + 1) can return n itself, so an element may stay where it is, which the
		        // shuffle needs to be unbiased.
		        var k = rnd.Next(n + 1);  
		        var value = list[k];  
		        list[k] = list[n];  
		        list[n] = value;  
		    }  
		}
	}
}
