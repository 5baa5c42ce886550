using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;

namespace RALRALIO.Utils
{
    /// <summary>
    /// Extension methods shared by all parts. The sequence methods stay lazy, since callers hand
    /// them endless sequences.
    /// </summary>
    public static class Extensions
    {
        public static bool IsEmpty<T>(this IEnumerable<T> source)
        {
            return !source.Any();
        }

        /// <summary>
        /// Two hex digits a byte, as LicenseUtils.ParseHexString reads them back.
        /// </summary>
        public static string ToHexString(this IEnumerable<byte> bytes)
        {
            return string.Concat(bytes.Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// The response also when the server answers with an error status, so that the caller can
        /// read its StatusCode; a failure without a response still throws.
        /// </summary>
        public static HttpWebResponse GetRealResponse(this HttpWebRequest request)
        {
            try
            {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                if (e.Response == null)
                    throw;
                return (HttpWebResponse)e.Response;
            }
        }

        public static string GetContent(this HttpWebResponse response)
        {
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }

        /// <summary>
        /// Repeats the sequence endlessly; an empty sequence stays empty.
        /// </summary>
        public static IEnumerable<T> Cycle<T>(this IEnumerable<T> source)
        {
            while (true)
            {
                bool any = false;
                foreach (var item in source)
                {
                    any = true;
                    yield return item;
                }
                if (!any)
                    yield break;
            }
        }

        public static IEnumerable<T> Append<T>(this IEnumerable<T> first, IEnumerable<T> second)
        {
            return first.Concat(second);
        }

        public static IEnumerable<T> FollowedBy<T>(this IEnumerable<T> source, T last)
        {
            return source.Concat(new[] { last });
        }

        public static IEnumerable<T> Tail<T>(this IEnumerable<T> source)
        {
            return source.Skip(1);
        }

        /// <summary>
        /// Merges two sequences that are each sorted: selectFirst(a, b) tells whether a comes before b.
        /// </summary>
        public static IEnumerable<T> Merge<T>(this IEnumerable<T> first, IEnumerable<T> second, Func<T, T, bool> selectFirst)
        {
            using (var a = first.GetEnumerator())
            using (var b = second.GetEnumerator())
            {
                bool hasA = a.MoveNext(), hasB = b.MoveNext();
                while (hasA || hasB)
                {
                    if (hasA && (!hasB || selectFirst(a.Current, b.Current)))
                    {
                        yield return a.Current;
                        hasA = a.MoveNext();
                    }
                    else
                    {
                        yield return b.Current;
                        hasB = b.MoveNext();
                    }
                }
            }
        }

        /// <summary>
        /// Merges two sorted sequences, then joins each item with the ones after it as long as
        /// doCombine(joined, next) holds.
        /// </summary>
        public static IEnumerable<T> Combine<T>(this IEnumerable<T> first, IEnumerable<T> second, Func<T, T, bool> selectFirst,
            Func<T, T, T> combine, Func<T, T, bool> doCombine)
        {
            using (var merged = first.Merge(second, selectFirst).GetEnumerator())
            {
                if (!merged.MoveNext())
                    yield break;
                var current = merged.Current;
                while (merged.MoveNext())
                {
                    if (doCombine(current, merged.Current))
                    {
                        current = combine(current, merged.Current);
                    }
                    else
                    {
                        yield return current;
                        current = merged.Current;
                    }
                }
                yield return current;
            }
        }

        /// <summary>
        /// Keeps the 1st, 3rd, 5th ... items.
        /// </summary>
        public static IEnumerable<T> SkipEvenOrdinals<T>(this IEnumerable<T> source)
        {
            return source.Where((item, index) => index % 2 == 0);
        }

        /// <summary>
        /// Keeps the 2nd, 4th, 6th ... items.
        /// </summary>
        public static IEnumerable<T> SkipOddOrdinals<T>(this IEnumerable<T> source)
        {
            return source.Where((item, index) => index % 2 == 1);
        }

        public static Dictionary<K, V> LoadDictionary<K, V>(this IEnumerable<KeyValuePair<K, V>> pairs)
        {
            return pairs.ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        public static bool Between(this DateTime time, DateTime start, DateTime end)
        {
            return start <= time && time <= end;
        }

        public static IEnumerable<string> Words(this string text)
        {
            return text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Runs the action on the control's UI thread, without waiting there when called from another thread.
        /// </summary>
        public static void MyVoidInvoke(this Control control, Action action)
        {
            if (control.InvokeRequired)
                control.BeginInvoke(action);
            else
                action();
        }
    }

    public static class MathExtension
    {
        public static uint IntPow(uint x, uint pow)
        {
            uint result = 1;
            for (uint i = 0; i < pow; i++)
                result *= x;
            return result;
        }

        public static uint AbsDiff(uint a, uint b)
        {
            return a > b ? a - b : b - a;
        }
    }
}
