/*
 * Gathers static helpers for the game. The first group is sequence and collection extensions that
 * return Maybe values instead of throwing on missing data. Then come numeric clamp, wrap and
 * interpolation routines, which feed the card cascade layout. Last are Unity and NGUI helpers that
 * spawn and despawn pooled transforms, tween dialogs, and write into widgets reached through
 * IW_Creator.Instance(). Several helpers build on each other: CountDistinct drives ContainsAll,
 * FirstOrNothing drives IntersectAll, SimpleHash drives MakeFilename, and Spawn and Despawn carry
 * ShowPrompt's show-and-fade cycle. The class holds no mutable state; its only static field is the
 * shared no-op NullAction.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IroncladWar;
using PathologicalGames;

// ReSharper disable ForCanBeConvertedToForeach (too much boxing in foreach)

namespace Impeller
{
	/// <summary>
	/// Easing curve used by the Interp overloads: each overload clamps progress to 0..1, passes it
	/// through this function and blends with whatever the function returns, so a curve that leaves
	/// 0..1 makes the result overshoot start or end.
	/// </summary>
	public delegate double InterpFunc( double arg );
	

	public static class Utility
	{
        /// <summary>
        /// One cached no-op delegate, so callers needing an empty callback can share this instance
        /// instead of allocating a new one each time.
        /// </summary>
        public static readonly Action NullAction = new Action( NullActionMethod );

        public static string CurrentTimestamp
        {
            get
            {
                // Uses local time in a fixed-width order from year down to ten-thousandths of a
                // second, so stamps sort as text, and uses only dashes and an underscore so the
                // result can sit in a filename.
                return string.Format( "{0:yyyy-MM-dd_HH-mm-ss-ffff}", DateTime.Now );
            }
        }

		// EXTENSIONS
		public static bool IsNaN( this Vector2 vector )
		{
			// True when either component is NaN; a single bad axis is enough.
			return
				float.IsNaN( vector.X ) ||
				float.IsNaN( vector.Y );
		}

		public static Vector2 ToVector( this Index2 index )
		{
			return new Vector2( index.I, index.J );
		}



		public static bool AllTrue( this IEnumerable<bool> collection )
		{
			// An empty sequence gives true, because All holds vacuously.
			return collection.All( x => x );
		}



        /// <summary>
        /// Runs eagerly and at once, unlike LINQ operators, so the source is enumerated exactly
        /// once, here.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> input, Action<T> action)
        {
            foreach (T item in input)
            {
                action(item);
            }
        }


        public static IOrderedEnumerable<TSource> OrderByExplicitOrder<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, IEnumerable<TKey> explicitOrder)
        {
            // Maps each listed key to its position; a key listed twice keeps its later position
            // because the indexer overwrites.
            var explicitOrderLookup = new Dictionary<TKey, int>();

            // After the loop this equals the number of listed keys, which makes it the rank for
            // every unlisted key. For example, order [C, A] gives C 0 and A 1, and any other key
            // gets 2.
            int lastPriority = 0;
            foreach (TKey key in explicitOrder)
            {
                explicitOrderLookup[key] = lastPriority++;
            }

            // OrderBy is stable, so unlisted elements keep their source order after all listed
            // ones, and elements sharing a key keep theirs too.
            return source.OrderBy(element =>
            {
                TKey key = keySelector(element);
                if (explicitOrderLookup.ContainsKey(key))
                    return explicitOrderLookup[key];
                else
                    return lastPriority;
            });
        }

        /// <summary>
        /// Treats required as a multiset. Required [a, a, b] is met only when input holds at least
        /// two a's and one b. Input is rescanned once per distinct required value, so it must be
        /// re-enumerable.
        /// </summary>
        public static bool ContainsAll<T>(this IEnumerable<T> input, IEnumerable<T> required)
        {
            foreach (var requiredCount in required.CountDistinct())
            {
                if (input.Where(t => EqualityComparer<T>.Default.Equals(t, requiredCount.Key)).Count() < requiredCount.Value)
                    return false;
            }
            return true;
        }

        public static Maybe<T> Get<T>(this IList<T> list, int index)
        {
            // Out-of-range indices, negative ones included, yield Nothing instead of throwing.
            if (index >= 0 && index < list.Count)
            {
                return list[index].Yield();
            }
            return Maybe.Nothing;
        }

        public static T GetWraparound<T>(this IList<T> list, int index)
        {
            // C# remainder keeps the sign of the dividend, so a negative index stays negative here
            // and is shifted up next. With 5 items, index -1 gives 4 and index 7 gives 2. An empty
            // list makes the remainder divide by zero.
            index %= list.Count;
            return list[index < 0 ? index + list.Count : index];
        }

        public static Maybe<V> Get<K, V>(this IDictionary<K, V> dictionary, K key)
        {
            V value;
            return dictionary.TryGetValue(key, out value) ? Maybe.Just(value) : Maybe.Nothing;
        }


        public static Maybe<T> FirstOrNothing<T>(this IEnumerable<T> source)
        {
            // Reads at most one element, so it works on infinite or lazy sources without forcing
            // them.
            IEnumerator<T> enumerator = source.GetEnumerator();
            return enumerator.MoveNext() ? Maybe.Just(enumerator.Current) : Maybe.Nothing;
        }

        /// <returns>If no matching element is found, return Maybe.Nothing.</returns>
        public static Maybe<T> FirstOrNothing<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            IEnumerator<T> enumerator = source.GetEnumerator();
            // Stops at the first match; later elements are never pulled from the source.
            while (enumerator.MoveNext())
            {
                if (predicate(enumerator.Current))
                {
                    return Maybe.Just(enumerator.Current);
                }
            }
            return Maybe.Nothing;
        }

        /// <returns>If the list is empty, return Maybe.Nothing.</returns>
        public static Maybe<T> LastOrNothing<T>(this IList<T> source)
        {
            if (source.Count > 0)
            {
                return source[source.Count - 1].Yield();
            }
            else
            {
                return Maybe.Nothing;
            }
        }

        /// <summary>
        /// Return the one (and only) item of a sequence.
        /// 0-element sequences return Maybe.Nothing;
        /// sequences with more than one element throw an InvalidOperationException.
        /// </summary>
        public static Maybe<T> SingleOrNothing<T>(this IEnumerable<T> source)
        {
            // Pulls at most two elements: the second pull only decides whether there are too many.
            IEnumerator<T> enumerator = source.GetEnumerator();
            if (!enumerator.MoveNext())
            {
                return Maybe.Nothing;
            }
            T retVal = enumerator.Current;
            if (!enumerator.MoveNext())
            {
                return Maybe.Just(retVal);
            }
            throw new InvalidOperationException("FirstOrNothing(): collection does not contain exactly one element");
        }
        
        /// <summary>
        /// Empty input yields Nothing. The strict comparison keeps the first of equal maxima.
        /// </summary>
        public static Maybe<int> MaxOrNothing(this IEnumerable<int> source)
        {
            Maybe<int> max = Maybe.Nothing;
            foreach (int item in source)
            {
                if (!max.HasValue || max.Value < item)
                {
                    max = Maybe.Just(item);
                }
            }
            return max;
        }

        /// <summary>
        /// Same scan as the int maximum, inverted: Nothing on empty, first smallest value kept.
        /// </summary>
        public static Maybe<double> MinOrNothing(this IEnumerable<double> source)
        {
            Maybe<double> min = Maybe.Nothing;
            foreach (double item in source)
            {
                if (!min.HasValue || min.Value > item)
                {
                    min = Maybe.Just(item);
                }
            }
            return min;
        }

        public static Maybe<double> MaxOrNothing(this IEnumerable<double> source)
        {
            Maybe<double> max = Maybe.Nothing;
            foreach (double item in source)
            {
                if (!max.HasValue || max.Value < item)
                {
                    max = Maybe.Just(item);
                }
            }
            return max;
        }

        /// <summary>
        /// Unlike Get, this writes defaultValue into the dictionary when the key is missing and
        /// hands back that same value. The caller builds defaultValue even when it ends up unused.
        /// </summary>
        public static V GetOrAdd<K, V>(this Dictionary<K, V> dictionary, K key, V defaultValue)
        {
            V value;
            if (dictionary.TryGetValue(key, out value))
            {
                return value;
            }
            else
            {
                dictionary.Add(key, defaultValue);
                return defaultValue;
            }
        }

        /// <summary>
        /// For each element of the given collection, if that element is Nothing, ignore it. If that element is Just(T t), return t.
        /// </summary>
        public static IEnumerable<IW_CardInstance> GetValuesFromMaybes(this IEnumerable<Maybe<IW_CardInstance>> collection)
        {
            foreach (var maybeT in collection)
            {
                if (maybeT.HasValue)
                    yield return maybeT.Value;
            }
        }

         /// <summary>
         /// Same filtering as the IW_CardInstance overload, for the interface type; each overload
         /// streams lazily and skips Nothing entries.
         /// </summary>
         public static IEnumerable<IW_ICardInstance> GetValuesFromMaybes(this IEnumerable<Maybe<IW_ICardInstance>> collection)
         {
             foreach (var maybeT in collection)
             {
                 if (maybeT.HasValue)
                     yield return maybeT.Value;
             }
         }


         public static IEnumerable<IW_Entity> GetValuesFromMaybes(this IEnumerable<Maybe<IW_Entity>> collection)
         {
             foreach (var maybeT in collection)
             {
                 if (maybeT.HasValue)
                     yield return maybeT.Value;
             }
         }

         public static IEnumerable<SteamID> GetValuesFromMaybes(this IEnumerable<Maybe<SteamID>> collection)
         {
             foreach (var maybeT in collection)
             {
                 if (maybeT.HasValue)
                     yield return maybeT.Value;
             }
         }

        /// <summary>
        /// Collapse a Maybe(Maybe(T)) into a Maybe(T).
        /// </summary>
        public static Maybe<T> Collapse<T>(this Maybe<Maybe<T>> pileOfMaybes)
        {
            return pileOfMaybes.Or(Maybe.Nothing);
        }

        /// <summary>
        /// Tallies occurrences with the type's default equality, so [x, y, x] becomes {x: 2, y: 1}.
        /// A null item would be rejected as a Dictionary key.
        /// </summary>
        public static Dictionary<T, int> CountDistinct<T>(this IEnumerable<T> items)
        {
            var result = new Dictionary<T, int>();
            foreach (T item in items)
            {
                int currentValue;
                if (!result.TryGetValue(item, out currentValue))
                {
                    currentValue = 0;
                    result[item] = 0;
                }
                result[item] = currentValue + 1;
            }
            return result;
        }

        /// <summary>
        /// Split the given sequence into sub-sequences of fixed length. The last subsequence may be shorter.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> SplitIntoSubsequencesOfFixedLength<T>(this IEnumerable<T> source, int lengthOfSubsequences)
        {
            // One list is reused for every chunk. The consumer receives the same object each time,
            // and it is cleared when enumeration resumes, so a chunk must be used or copied before
            // moving to the next.
            List<T> subsequence = new List<T>();
            
            foreach (var item in source)
            {
                subsequence.Add(item);
                // A length of zero or less never equals the count after an add, so the whole
                // source comes out as one trailing chunk.
                if (subsequence.Count == lengthOfSubsequences)
                {
                    yield return subsequence;
                    subsequence.Clear();
                }
            }
            if (subsequence.Count > 0)
                yield return subsequence;            
        }


        /// <summary>
        /// Intersperse [a, b, c, ...] with x results in [a, x, b, x, c, x, ...].
        /// </summary>
        public static IEnumerable<T> Intersperse<T>(this IEnumerable<T> source, T separator)
        {
            // Copies the source first so the loop can tell which element is last. No separator
            // follows the final element: [a, b, c] with x gives a, x, b, x, c.
            T[] sourceArray = source.ToArray();
            for (int i = 0; i < sourceArray.Length; ++i )
            {
                yield return sourceArray[i];
                if (i != sourceArray.Length-1)
                    yield return separator;
            }
        }
        
        /// <summary>
        /// Returns Nothing if the queue is empty.
        /// </summary>
        public static Maybe<T> PeekOrNothing<T>(this Queue<T> source)
        {
            // Checks for emptiness first because Queue.Peek throws on an empty queue.
            return source.Any() ? source.Peek().Yield() : Maybe.Nothing;
        }

        /// <summary>
        /// Returns the zero-based index of the the given value in the sequence, or Nothing if it is not found.
        /// </summary>
        public static Maybe<int> IndexOf<T>(this IEnumerable<T> source, T value)
        {
            int index = 0;
            foreach (T element in source)
            {
                // Uses default equality and reports only the first matching position.
                if (EqualityComparer<T>.Default.Equals(element, value))
                {
                    return Maybe.Just(index);
                }
                index++;
            }
            return Maybe.Nothing;
        }

        /// <summary>
        /// Each element is tested only against elements before it, since the inner loop stops when
        /// it reaches the outer position. The first pair found comes back as (later item, earlier
        /// item), and the sequence is enumerated many times.
        /// </summary>
        public static Maybe<Tuple<T, T>> FindPair<T>(this IEnumerable<T> sequence, Func<T, T, bool> comparison)
        {
            int i = 0;
            foreach (T item1 in sequence)
            {
                int j = 0;
                foreach (T item2 in sequence)
                {
                    if (i == j)  // don't check the same item against itself
                        break;
                    if (comparison(item1, item2))
                        return Tuple.Create(item1, item2);
                    j++;
                }
                i++;
            }

            return Maybe.Nothing;
        }



        //
        // SHORTHAND METHODS
        //

        // failsafe to try/catch statement
        public static void Failsafe( Action act )
        {
            // Swallows every exception the action throws, so the caller cannot tell success from
            // failure.
            try
            {
                act();
            }
            catch ( Exception )
            { }
        }

        public static string MakeFilename( this string name )
        {
            char[] illegalChars = new char[] { ':', '*', '?', '<', '>', '|', '/', '\\', '\t', '\v', '\r', '\n' };

            if ( name == null )
                throw new ArgumentNullException( "name" );

            // Drops every listed character by splitting on them and joining the pieces.
            var sanitized = string.Concat( name.Split( illegalChars, StringSplitOptions.RemoveEmptyEntries ) );

            // When anything was removed, the hex hash of the untouched name is appended, so two
            // names that sanitize to the same text, such as "a:b" and "a/b", still produce
            // different filenames.
            if ( name.Length != sanitized.Length )
            {
                return string.Format( "{0}_{1:X}", sanitized, SimpleHash( name ) );
            }

            return sanitized;
        }

        public static T ConvertTo<T>( object source )
        {
            // Convert.ChangeType only handles IConvertible conversions and throws for anything
            // else.
            return (T)Convert.ChangeType( source, typeof( T ) );
        }

        public static IEnumerable<T> Singleton< T >( T item )
        {
            return new T[] { item };
        }

		public static T[] EnumValues< T >()
			where T : struct
		{
			// Copies the untyped Array from Enum.GetValues into a typed array, keeping the order
			// GetValues returns.
			Array values = Enum.GetValues(typeof(T));
			var valuesArray = new T[values.Length];
			for ( int i = 0; i < values.Length; ++i )
			{
				valuesArray[ i ] = (T)values.GetValue( i );
			}
			return valuesArray;
		}

        public static void SwitchOnType< T >( this object value, Action< T > action )
            where T : class
        {
            // The action runs only when value is a T; null or another type does nothing.
            var t = value as T;
            if ( t != null )
                action( t );
        }

        public static Maybe<T> GetItemWithBestScore<T>( IEnumerable<T> sequence, Func<T, float> calculateScore )
        {
            // Starting at float.MinValue with a strict comparison means the first of tied best
            // items wins. An item whose score is float.MinValue or NaN is never picked, and an
            // empty sequence yields Nothing.
            float bestScore = float.MinValue;
            Maybe<T> result = Maybe.Nothing;

            foreach ( T item in sequence )
            {
                float score = calculateScore(item);
                if ( score > bestScore )
                {
                    bestScore = score;
                    result = Maybe.Just(item);
                }
            }

            return result;
        }

        public static bool ArrayContentsEqual<T>( this T[] first, T[] second )
        {
            // Compares element by element with Equals; a null slot matches only a null slot.
            if ( first.Length != second.Length )
                return false;
            for ( int i = 0; i < first.Length; ++i )
                if (first[i] == null)
                {
                    if ( second[ i ] != null )
                        return false;
                }
                else if ( !first[ i ].Equals( second[ i ] ) )
                    return false;
            return true;
        }

        public static HashSet<T> IntersectAll< T >( this IEnumerable< IEnumerable< T > > sequences )
        {
            // Takes the first sequence, then skips it to get the rest, so the outer sequence is
            // enumerated twice and must be re-enumerable. [[1,2,3],[2,3],[3,4]] gives {3}; no
            // sequences gives an empty set.
            var first = sequences.FirstOrNothing();
            IEnumerable< IEnumerable< T > > rest = sequences.Skip( 1 );
            
            if ( !first.HasValue )
                return new HashSet< T >();
            
            var result = new HashSet< T >( first.Value );
            foreach ( var sequence in rest )
            {
                result.IntersectWith( sequence );
            }
            return result;
        }

		public static ulong SimpleHash( string str )
		{
			// Each UTF-16 code unit is XORed in and then multiplied. The unchecked block lets the
			// multiplication wrap modulo 2^64 instead of throwing on overflow.
			unchecked
			{
				ulong hash = 14695981039346656037UL;
				for ( int i = 0; i < str.Length; ++i )
				{
					hash ^= str[i];
					hash *= 1099511628211UL;
				}

				return hash;
			}
		}

        /// <summary>
        /// The initializer receives each index from 0 upward, in order.
        /// </summary>
        public static T[] MakeArray< T >( int length, Func< int, T > initializer )
        {
            T[] result = new T[ length ];
            for ( int i = 0; i < length; ++i )
            {
                result[ i ] = initializer( i );
            }
            return result;
        }

        /// <summary>
        /// Expands (count, value) pairs in order: [(2, a), (1, b)] gives [a, a, b]. A count of zero
        /// or less adds nothing.
        /// </summary>
        public static T[] MakeArrayWithRepeats< T >( this Tuple< int, T >[] countsAndValues )
        {
            var result = new List<T>();

            foreach ( var countAndValue in countsAndValues )
            {
                int count = countAndValue.Item1;
                T value = countAndValue.Item2;

                for ( int i = 0; i < count; ++i )
                {
                    result.Add( value );
                }
            }

            return result.ToArray();
        }

        public static string SafeSubstring( this string s, int startIndex, int length )
        {
            // Shortens length so the slice stops at the end of the string: "hello" from 3 with
            // length 10 gives "lo". A start past the end still throws from Substring.
            length = Math.Min( s.Length - startIndex, length );
            return s.Substring( startIndex, length );
        }

        private static void NullActionMethod()
        {
        }


        //
        // NUMERIC UTILITIES
        //

        public static void WithMaybes< T1, T2 >( Maybe< T1 > maybe1, Maybe< T2 > maybe2, Action< T1, T2 > action )
        {
            // The action runs only when both values are present; otherwise nothing happens.
            if ( maybe1.HasValue && maybe2.HasValue )
            {
                action( maybe1.Value, maybe2.Value );
            }
        }

        public static void WithMaybes< T1, T2, T3 >( Maybe< T1 > maybe1, Maybe< T2 > maybe2, Maybe< T3 > maybe3, Action< T1, T2, T3 > action )
        {
            // Runs the action only when all three Maybes hold values.
            if ( maybe1.HasValue && maybe2.HasValue && maybe3.HasValue)
            {
                action( maybe1.Value, maybe2.Value, maybe3.Value );
            }
        }

        /// <summary>
        /// The bounds come first and the value last. When low exceeds high, the result is high.
        /// </summary>
        public static int Clamp( int low, int high, int x )
        {
            return Math.Min( high, Math.Max( x, low ) );
        }

        public static float Clamp( float low, float high, float x )
        {
            return Math.Min( high, Math.Max( x, low ) );
        }

        public static double Clamp(double low, double high, double x)
        {
            return Math.Min(high, Math.Max(x, low));
        }

        /// <summary>
        /// Maps any int into 0..range-1, also for negative input: -3 with range 5 gives 2.
        /// </summary>
        public static int Wraparound( int value, int range )
        {
            value %= range;
            return value < 0 ? value + range : value;
        }

        //
        // UTILITY FUNCTIONS
        //

        public static int Round( float value )
        {
            // Adds a half and truncates, so for non-negative input 2.5 becomes 3 and 2.4 becomes
            // 2.
            return (int)( value + 0.5f );
        }
        public static float RoundToMultiple( float value, float multiple )
        {
            // Truncates the quotient toward zero, so 7.9 with multiple 2 gives 6, not 8.
            return (int)(value / multiple) * multiple;
        }

        public static Vector2 MinAbsoluteValueComponents( Vector2 a, Vector2 b )
        {
            // Picks, per axis, the component with the smaller magnitude and keeps its sign; ties
            // take b. a = (-5, 2) and b = (3, -4) give (3, 2).
            return new Vector2
                ( ( Math.Abs( a.X ) >= Math.Abs( b.X ) )? b.X : a.X,
                  ( Math.Abs( a.Y ) >= Math.Abs( b.Y ) )? b.Y : a.Y );
        }

        public static Vector3 Abs( Vector3 vector )
        {
            return new Vector3( Math.Abs( vector.X ), Math.Abs( vector.Y ), Math.Abs( vector.Z ) );
        }

        public static Vector3 GetParallelComponent( Vector3 vector, Vector3 other )
        {
            // Projects vector onto other. A zero-length other divides by zero, and the float
            // result is not finite.
            return Vector3.Dot( vector, other ) / other.LengthSquared * other;
        }


        public static Vector2 SafeNormalize( Vector2 vector )
        {
            // Returns zero for a zero vector instead of normalizing by zero length.
            return vector.LengthSquared == 0? Vector2.Zero : Vector2.Normalize( vector );
        }

        public static bool LogicalXor( bool left, bool right )
        {
            return ( left || right ) && ( !left || !right );
        }

        public static float Interp( float start, float end, double t, InterpFunc interpFunc )
        {
            // Clamps progress to 0..1 before the easing function, then blends linearly with the
            // eased value.
            t = interpFunc( Clamp( 0, 1, t ) );
            return (float)( start + ( end - start ) * t );
        }
        
        public static double Interp( double start, double end, double t, InterpFunc interpFunc )
        {
            t = interpFunc( (float)Clamp( 0, 1, t ) );
            return start + ( end - start ) * t;
        }
        
        public static Vector2 Interp( Vector2 start, Vector2 end, double t, InterpFunc interpFunc )
        {
            t = interpFunc( Clamp( 0, 1, t ) );
            return new Vector2(
                (float)( start.X + ( end.X - start.X ) * t ),
                (float)( start.Y + ( end.Y - start.Y ) * t ) );
        }

        public static Vector3 Interp( Vector3 start, Vector3 end, double t, InterpFunc interpFunc )
        {
            t = interpFunc( Clamp( 0, 1, t ) );
            return new Vector3(
                (float)( start.X + ( end.X - start.X ) * t ),
                (float)( start.Y + ( end.Y - start.Y ) * t ),
                (float)( start.Z + ( end.Z - start.Z ) * t ));
        }

        /// <summary>
        /// Linear interpolation without clamping t.
        /// </summary>
        public static float LerpUnclamped( float begin, float end, float t )
        {
            return begin + ( end - begin ) * t;
        }

        /// <summary>
        /// Linear interpolation without clamping t.
        /// </summary>
        public static Vector2 LerpUnclamped( Vector2 begin, Vector2 end, float t )
        {
            return begin + ( end - begin ) * t;
        }

        /// <summary>
        /// Returns 1 for a degenerate range so the division never runs with a zero span. The result
        /// is not clamped: start 2, end 6, value 3 gives 0.25, and value 8 gives 1.5.
        /// </summary>
        public static double InverseInterp( float start, float end, float value )
        {
            if ( start == end )
                return 1;
            
            return ( value - start ) / ( end - start );
        }
        
        // inclusive
        public static float[] LinearSpacing( float begin, float end, int count )
        {
            // Both ends are included, so the step divides by count - 1: 0 to 10 with count 3 gives
            // 0, 5, 10. The Max keeps count 1 from dividing by zero, giving just [begin].
            float dt = ( end - begin ) / Math.Max( 1, count - 1 );
            float[] positions = new float[ count ];
            for ( int i = 0; i < count; i++ )
            {
                positions[ i ] = begin + i * dt;
            }
            return positions;
        }
        
        // inclusive
        public static Vector2[] LinearSpacing( Vector2 begin, Vector2 end, int count )
        {
            // Vector form of the float spacing: same inclusive ends and the same single-point
            // case.
            Vector2 dt = ( end - begin ) / Math.Max( 1, count - 1 );
            Vector2[] positions = new Vector2[ count ];
            for ( int i = 0; i < count; i++ )
            {
                positions[ i ] = begin + dt*i;
            }
            return positions;
        }

        public static Vector2[] CalculateCascadePositions(
            Rectangle region,
            Vector2 size,
            Vector2 maximumOffset,
            int count,
            LeftOrRight direction )
        {
            // Spreads count cards from a corner of region. The step between cards is at most
            // maximumOffset, and the whole spread never passes the opposite corner minus one card
            // size.
            if ( count > 1 )
            {
                Vector2 begin;
                Vector2 end;

                // calculate bounds between which to scatter the cards
                if ( direction == LeftOrRight.Right )
                {
                    // Rightward cascades start at the top-left and may reach the bottom-right less
                    // the card size, so the last card stays inside region.
                    begin = region.TopLeft;
                    end = region.BottomRight - size;
                }
                else // direction == LeftOrRight.Left
                {
                    // Leftward cascades start one card width in from the top-right, and the X
                    // offset is negated so cards step to the left.
                    begin = region.TopRight - new Vector2( size.X, 0 );
                    end = region.BottomLeft + new Vector2( size.X, -size.Y );
                    
                    maximumOffset.X *= -1;
                }

                // Total offset is (count - 1) steps, limited per axis by the space available. With
                // 4 cards, step (10, 0) and space (100, 50), the total is (30, 0): the cards sit
                // 10 apart. With space (20, 50), they sit about 6.67 apart.
                Vector2 cardOffset = Utility.MinAbsoluteValueComponents( end - begin, ( count - 1 ) * maximumOffset );

                return LinearSpacing( begin, begin + cardOffset, count );
            }
            else if ( count == 1 )
            {
                // A single card sits at the starting corner that the count > 1 branch would use,
                // so layouts with one card line up with larger ones.
                return ( direction == LeftOrRight.Right )
                    ? new Vector2[] { region.TopLeft }
                    : new Vector2[] { region.TopRight - new Vector2( size.X, 0 ) };
            }
            else
            {
                return new Vector2[] {};
            }
        }
        
        public static Transform Spawn( this string poolName, Transform prefab, Transform parent = null )
        {
            // Spawns from the named PoolManager pool.
            Transform trans = PoolManager.Pools[ poolName ].Spawn( prefab );
            
            if ( parent == null )
                return trans;
            
            // When a parent is given, the prefab's local position, rotation and scale are copied
            // after reparenting, so the pooled instance sits under the new parent as the prefab
            // was authored.
            trans.parent = parent;
            trans.localPosition = prefab.localPosition;
            trans.localRotation = prefab.localRotation;
            trans.localScale = prefab.localScale;
            
            return trans;
        }
        
        public static void Despawn( this string poolName, Transform trans )
        {
            var pool = PoolManager.Pools[ poolName ];
            // Despawns only transforms this pool reports as spawned, so other objects passed in
            // are left alone.
            if ( pool.IsSpawned( trans ) )
            {
                pool.DespawnToSelf( trans );
            }
        }

        public static void DespawnChildren( this string poolName, Transform parent )
        {
            var pool = PoolManager.Pools[ poolName ];
            // Walks children from last to first: each despawned child is moved under the pool's
            // transform, leaving parent's child list, and walking downward keeps the indices not
            // yet visited valid.
            for ( int i = parent.childCount - 1; i >= 0; --i )
            {
                var child = parent.GetChild( i );
                if ( pool.IsSpawned( child ) )
                {
                    pool.Despawn( child, pool.transform );
                }
            }
        }
        
        public static void DestroyChildTransform( this Transform parent )
        {
            // Object.Destroy takes effect at the end of the frame, so the children still exist
            // until then.
            for ( int i = parent.childCount - 1; i >= 0; --i )
                UnityEngine.Object.Destroy( parent.GetChild( i ).gameObject );
        }

        public static GameObject NewGameObject( string goName, Transform parent = null )
        {
            // Creates a GameObject with an identity local transform under parent; a null parent
            // places it at the scene root.
            GameObject go = new GameObject( goName );
            Transform trans = go.transform;

            trans.parent = parent;
            trans.localPosition = UnityEngine.Vector3.zero;
            trans.localRotation = Quaternion.identity;
            trans.localScale = UnityEngine.Vector3.one;
            
            return go;
        }

        public static GameObject NewGameObject2(string goName, Transform data, Transform parent = null)
        {
            // Like NewGameObject, but copies local position, rotation and scale from data instead
            // of resetting them.
            GameObject go = new GameObject(goName);
            Transform trans = go.transform;

            trans.parent = parent;
            trans.localPosition = data.localPosition;
            trans.localRotation = data.localRotation;
            trans.localScale = data.localScale;

            return go;
        }


        // NGUI SCREEN FUNCS
		public static int GetNGUIScreenWidth()
		{
			// Derives width from the fixed UI height and the screen aspect, multiplying before the
			// integer division to keep precision: height 720 on a 1920 by 1080 screen gives 1280.
			return GetNGUIScreenHeight() * Screen.width / Screen.height;
		}

		public static int GetNGUIScreenHeight()
		{
			// Takes the height from the UIRoot's manualHeight on the creator singleton.
			var uiRoot = IW_Creator.Instance().GetComponent<UIRoot> ();

			return uiRoot.manualHeight;
		}

        // VIEW FUNCS
        public static void ShowPrompt(string msg, Transform parent, float time
            , IroncladWar_GlobalConfig.ResourceKey resourceKey)
		{
            // Loads the prompt prefab for resourceKey from the UI resource set and spawns it under
            // parent from the persistent UI pool.
            var promptWLT = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(
                IroncladWar_GlobalConfig.ResourcePath.UI, resourceKey);
   			
			var promptTrans = Spawn(IW_GameConstants._uiPersistPoolName, promptWLT, parent);
			var promptLabel = promptTrans.GetComponentInChildren<UILabel>();
			promptLabel.text = msg;

			var ta = promptTrans.GetComponent<TweenAlpha>();
			// Resets the alpha tween to its start, because a reused pooled prompt may still be at
			// the end of its last fade.
			ta.ResetToBeginning ();

			// Waits time seconds on LeanTween's estimated time, plays the fade, and despawns the
			// prompt when the fade finishes.
			LeanTween.delayedCall(time, () =>
			{
				ta.PlayForward();
				
                // EventDelegate.Set replaces the existing finish handlers instead of adding to
                // them, so a reused prompt does not collect extra despawn callbacks.
                EventDelegate.Set(ta.onFinished, delegate() 
				{
					Despawn(IW_GameConstants._uiPersistPoolName, promptTrans);
				});
			}).setUseEstimatedTime(true);
		}

		public static LTDescr ShowDialog(this GameObject dialog)
		{
			// Shrinks the dialog to the minimal scale first, so the tween always grows it from the
			// same size to full scale.
			dialog.transform.localScale = IW_GameConstants._minVec3;

			return LeanTween.scale( dialog, UnityEngine.Vector3.one, IW_Creator.Instance().GlobalConfig.DialogTwnInTime)
				.setEase(IW_Creator.Instance().GlobalConfig.DialogTwnInType);
		}

		public static LTDescr HideDialog(this GameObject dialog)
		{
			// Only tweens the scale down; the dialog stays active, and the returned descriptor
			// lets the caller chain work after the tween.
			return LeanTween.scale( dialog, IW_GameConstants._minVec3, IW_Creator.Instance().GlobalConfig.DialogTwnOutTime)
				.setEase(IW_Creator.Instance().GlobalConfig.DialogTwnOutType);
		}

        public static float MakeSizePerfect(this Transform target, Transform source, UIGrid grid, float scrollViewWidth, int column)
        {
            // Divides the scroll view evenly into columns. The ratio then scales the source widget
            // to fit: width 600 with 3 columns gives cells 200 wide, and a 100-wide widget gets a
            // ratio of 2.
            float cellWidth = scrollViewWidth / column;

            grid.cellWidth = cellWidth;

            UIWidget idleWidget = source.GetComponent<UIWidget>();
            int idleWidgetWidth = idleWidget.width;

            float ratio = cellWidth / idleWidgetWidth;

            target.localScale = source.localScale * ratio;

            // Cell height follows the same ratio, so scaled items keep their aspect in the grid.
            grid.cellHeight = idleWidget.height * ratio;

            return ratio;
        }

        public static void SetPreviewPosition(Transform previewTrans)
        {
            // Includes inactive renderers and reads world-space bounds.
            SpriteRenderer[] arraySpriteRenderers = previewTrans.GetComponentsInChildren<SpriteRenderer>(true);

            // The extremes start at zero, so the measured box always includes the origin.
            float maxX = 0f, maxY = 0f, minX = 0f, minY = 0f;
            float sizeX = 0f, sizeY = 0f;

            for (int i = 0; i < arraySpriteRenderers.Length; i++ )
            {
                float tempMaxX = arraySpriteRenderers[i].bounds.max.x;
                float tempMinX = arraySpriteRenderers[i].bounds.min.x;
                float tempMaxY = arraySpriteRenderers[i].bounds.max.y;
                float tempMinY = arraySpriteRenderers[i].bounds.min.y;

                if (maxX < tempMaxX) maxX = tempMaxX;
                if (minX > tempMinX) minX = tempMinX;
                if (maxY < tempMaxY) maxY = tempMaxY;
                if (minY > tempMinY) minY = tempMinY;
            }

            sizeX = maxX - minX;
            sizeY = maxY - minY;

            previewTrans.localScale = UnityEngine.Vector3.one;
            // Resets scale to one and places the preview at minus half the measured size on X and
            // Y.
            previewTrans.localPosition = new UnityEngine.Vector3( -sizeX / 2f, -sizeY / 2f, 0);
        }

		public static Action WithButtonClickSound(this Action action)
		{
			// The click sound plays before the wrapped action, on every call.
			return () => {
				Sounds.UI.Click.All.PlayRandom();
				action ();
			};
		}

        public static void SetCoinText()
        {
            var creator = IW_Creator.Instance ();
            // Reads the coin count from the global config and writes it into the lobby, recharge
            // and store labels so the three stay in step.
            creator.LobbyWidget.CoinCount.text = creator.GlobalConfig.GetCoin().ToString();
			creator.RechargeWidget.iconCount.text = creator.GlobalConfig.GetCoin().ToString();
			creator.StoreWidget.CoinNumber.text = creator.GlobalConfig.GetCoin().ToString();
        }
    }
}
