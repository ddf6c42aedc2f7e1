/*
 * Holds an optional value as a flag plus a value, with false and default(T) meaning Nothing, so an
 * unset field or array slot of Maybe<T> is already Nothing. Values enter through the constructor,
 * Just, the implicit conversion from T or the extension methods, and any value of the non-generic
 * Maybe converts implicitly to Nothing. Readers either test HasValue and then read Value, or pass
 * a fallback or delegate to Or, Apply, ApplyOrDefault, Act or Switch. Equality compares the flags
 * first and only then the values, through EqualityComparer<T>.Default.
 */
using System;
using System.Collections.Generic;

namespace Impeller
{
    /// <summary>
    /// A value that may be absent; default(Maybe&lt;T&gt;) is Nothing. Saved through MaybeSurrogate.
    /// </summary>
    public struct Maybe<T>
    {
        /// <summary>
        /// Never assigned, so it keeps the default: hasValue false and value default(T).
        /// </summary>
        public static readonly Maybe<T> Nothing;

        private readonly bool hasValue;
        private readonly T value;

        /// <summary>
        /// Sets hasValue whatever the argument is, so new Maybe&lt;string&gt;(null) has a value,
        /// and that value is null.
        /// </summary>
        public Maybe(T value)
        {
            hasValue = true;
            this.value = value;
        }

        public static Maybe<T> Just(T value)
        {
            return new Maybe<T>(value);
        }

        public bool HasValue { get { return hasValue; } }

        public bool HasNothing { get { return !hasValue; } }

        /// <summary>
        /// Reading the value of Nothing throws, as Nullable does; test HasValue first.
        /// </summary>
        public T Value
        {
            get
            {
                if (!hasValue)
                    throw new InvalidOperationException("Maybe has no value.");
                return value;
            }
        }

        public T Or(T defaultValue)
        {
            return hasValue ? value : defaultValue;
        }

        public bool ValueEquals(T other)
        {
            // False for Nothing even when other is default(T): Nothing.ValueEquals(0) on a
            // Maybe<int> is false, while Just(0).ValueEquals(0) is true.
            return hasValue && EqualityComparer<T>.Default.Equals(value, other);
        }

        /// <summary>
        /// Just(func(value)), or Nothing without calling func.
        /// </summary>
        public Maybe<TResult> Apply<TResult>(Func<T, TResult> func)
        {
            return hasValue ? new Maybe<TResult>(func(value)) : Maybe<TResult>.Nothing;
        }

        public TResult ApplyOrDefault<TResult>(TResult defaultValue, Func<T, TResult> func)
        {
            // On Nothing the default is returned as given and func is never called.
            return hasValue ? func(value) : defaultValue;
        }

        public void Act(Action<T> action)
        {
            if (hasValue)
                action(value);
        }

        public TResult Switch<TResult>(Func<T, TResult> caseJust, Func<TResult> caseNothing)
        {
            return Maybe.Switch(this, caseJust, caseNothing);
        }

        /// <summary>
        /// Any value of the non-generic Maybe becomes Nothing, whatever it holds, which lets a bare
        /// Maybe.Nothing stand where a Maybe&lt;T&gt; is expected, as with the card costs.
        /// </summary>
        public static implicit operator Maybe<T>(Maybe nothing)
        {
            return Nothing;
        }

        public static implicit operator Maybe<T>(T value)
        {
            // Makes a plain T usable as a Maybe<T>, so an int cost of 3 becomes Just(3); a null
            // reference becomes Just(null), not Nothing.
            return new Maybe<T>(value);
        }

        /// <summary>
        /// Nothing equals Nothing; two values are compared with the default comparer of T.
        /// </summary>
        public static bool operator ==(Maybe<T> left, Maybe<T> right)
        {
            // Just(3) == Just(3) is true; Nothing == Just(0) is false because the flags differ;
            // Nothing == Nothing is true without comparing the stored values.
            return left.hasValue == right.hasValue && (!left.hasValue || EqualityComparer<T>.Default.Equals(left.value, right.value));
        }

        public static bool operator !=(Maybe<T> left, Maybe<T> right)
        {
            return !(left == right);
        }

        public static bool operator ==(Maybe<T> left, T right)
        {
            return left.ValueEquals(right);
        }

        public static bool operator !=(Maybe<T> left, T right)
        {
            return !left.ValueEquals(right);
        }

        public static bool operator ==(Maybe<T> left, Maybe nothing)
        {
            // Only the flag is read; the Maybe argument itself is ignored.
            return !left.hasValue;
        }

        public static bool operator !=(Maybe<T> left, Maybe nothing)
        {
            return left.hasValue;
        }

        public override bool Equals(object obj)
        {
            // A boxed Maybe of another type argument, or any other object, is never equal.
            return obj is Maybe<T> && this == (Maybe<T>)obj;
        }

        public override int GetHashCode()
        {
            // Nothing hashes to 0, as may Just of a value whose hash is 0; values that are equal
            // still hash alike.
            return hasValue ? EqualityComparer<T>.Default.GetHashCode(value) : 0;
        }
    }

    /// <summary>
    /// Wraps any value as Just, in extension form.
    /// </summary>
    public static class MaybeExtensions
    {
        /// <summary>
        /// Just, ToMaybe and Yield build the same value; because they extend every T, calling one
        /// on a null reference gives Just(null).
        /// </summary>
        public static Maybe<T> Just<T>(this T value)
        {
            return new Maybe<T>(value);
        }

        public static Maybe<T> ToMaybe<T>(this T value)
        {
            return new Maybe<T>(value);
        }

        public static Maybe<T> Yield<T>(this T value)
        {
            return new Maybe<T>(value);
        }
    }
}
