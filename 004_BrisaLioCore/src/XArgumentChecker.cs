using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

// ---------------------------------------------------------------------------------------------------
#region XArgumentChecker class

namespace BrisaLio.Core {
	/// <summary>This class will perform various checks against varying types of arguments and throw exceptions if checks fail.</summary>
	public static class XArgumentChecker {
		#region Argument comparison checks

		/// <summary>Throws an ArgumentException if the argument is equal to the value to compare.</summary>
		/// <param name="argument">An argument value to check.</param>
		/// <param name="compareValue">A value to test equality against.</param>
		/// <param name="argumentName">The argument's name.</param>
		/// <exception cref="ArgumentException">Thrown when the test fails.</exception>
		[DebuggerHidden]
		public static void ThrowIfEqualValues<T>( T argument, T compareValue, string argumentName ) where T : struct, IEquatable<T> {

			// T is a non-nullable struct, so neither value can be null when Equals runs.
			if( argument.Equals( compareValue ) == true ) {
				throw new ArgumentException( string.Format( "Argument '{0}' cannot be equal to '{1}'.", argumentName, compareValue ), argumentName );
			}

		}//method

		/// <summary>Throws an ArgumentException if the argument is equal to the value to compare.</summary>
		/// <param name="argument">An argument value to check.</param>
		/// <param name="compareValue">A value to test equality against.</param>
		/// <param name="argumentName">The argument's name.</param>
		/// <exception cref="ArgumentException">Thrown when the test fails.</exception>
		[DebuggerHidden]
		public static void ThrowIfEqualValues( string argument, string compareValue, string argumentName ) {

			// The argument must not be null, since Equals is called on it. The comparison is
			// ordinal and case-sensitive, and a null compareValue never matches, so it never
			// throws.
			if( argument.Equals( compareValue ) == true ) {
				throw new ArgumentException( string.Format( "Argument '{0}' cannot be equal to '{1}'.", argumentName, compareValue ), argumentName );
			}

		}//method

		/// <summary>Throws an ArgumentNullException if the generic type is a class or Nullable and the argument is null.</summary>
		/// <param name="arg">Argument to check for null.</param>
		/// <param name="argName">Name of the argument.</param>
		/// <exception cref="ArgumentNullException">The passed in argument is null.</exception>
		[DebuggerHidden]
		public static void ThrowIfGenericArgumentNull<T>( T arg, string argName ) {

			Type argType = typeof( T );

			// typeof(T) is the static type, so only reference types, interfaces and Nullable<> can
			// carry null, and any other struct skips the check. A Nullable<> without a value boxes
			// to null when passed as object, which ThrowIfNull then catches.
			if( argType.IsClass || argType.IsInterface || ( argType.IsGenericType && argType.GetGenericTypeDefinition() == typeof( Nullable<> ) ) ) {
				ThrowIfNull( arg, argName );
			}

		}//method

		/// <summary>Performs test if argument less than zero, throws when true.</summary>
		/// <param name="argument">An argument value to check.</param>
		/// <param name="argumentName">The argument's name.</param>
		/// <exception cref="ArgumentOutOfRangeException">Thrown when the test fails.</exception>
		[DebuggerHidden]
		public static void ThrowIfLessThanZero<T>( T argument, string argumentName ) where T : struct, IComparable<T>, IConvertible {

			// Convert.ChangeType builds a zero of type T so any IConvertible struct can be
			// compared: 0 becomes 0.0 for double and false for bool. Types with no conversion from
			// Int32, such as DateTime, throw InvalidCastException here instead of the range
			// exception.
			if( argument.CompareTo( (T)Convert.ChangeType( 0, typeof( T ), CultureInfo.InvariantCulture ) ) < 0 ) {
				throw new ArgumentOutOfRangeException( string.Format( "Argument '{0}' (value {1}) must be greater than or eqaul to zero.", argumentName, argument ) );
			}
		}//method

		/// <summary>Performs test if argument less than or equal to zero, throws when true.</summary>
		/// <param name="argument">An argument value to check.</param>
		/// <param name="argumentName">The argument's name.</param>
		/// <exception cref="ArgumentOutOfRangeException">Thrown when the test fails.</exception>
		[DebuggerHidden]
		public static void ThrowIfLessThanOrEqualToZero<T>( T argument, string argumentName ) where T : struct, IComparable<T>, IConvertible {

			// Zero itself throws here, unlike in ThrowIfLessThanZero.
			if( argument.CompareTo( (T)Convert.ChangeType( 0, typeof( T ), CultureInfo.InvariantCulture ) ) <= 0 ) {
				throw new ArgumentOutOfRangeException( string.Format( "Argument '{0}' (value {1}) must be greater than zero.", argumentName, argument ) );
			}
		}//method

		/// <summary>Performs test if argument is less than compare value, throws when true.</summary>
		/// <param name="compareValue">A value to test less of.</param>
		/// <param name="argument">An argument value to check.</param>
		/// <param name="argumentName">The argument's name.</param>
		/// <exception cref="ArgumentOutOfRangeException">Thrown when the test fails.</exception>
		[DebuggerHidden]
		public static void ThrowIfLessThan<T>( T compareValue, T argument, string argumentName ) where T : struct, IComparable<T> {
			// The compare value comes first and the argument second, the reverse of the equality
			// checks. Swapping them inverts the test. ThrowIfLessThan(0, -1, "x") throws, while
			// ThrowIfLessThan(-1, 0, "x") passes.
			if( argument.CompareTo( compareValue ) < 0 ) {
				throw new ArgumentOutOfRangeException( string.Format( "Argument '{0}' (value {1}) must be greater than or equal to {2}.", argumentName, argument, compareValue ) );
			}
		}//method

		/// <summary>Performs test if argument less than or equal to compare value, throws when true.</summary>
		/// <param name="compareValue">A value to test less of.</param>
		/// <param name="argument">An argument value to check.</param>
		/// <param name="argumentName">The argument's name.</param>
		/// <exception cref="ArgumentOutOfRangeException">Thrown when the test fails.</exception>
		[DebuggerHidden]
		public static void ThrowIfLessThanOrEqualTo<T>( T compareValue, T argument, string argumentName ) where T : struct, IComparable<T> {

			// Equal values also throw here, unlike in ThrowIfLessThan.
			if( argument.CompareTo( compareValue ) <= 0 ) {
				throw new ArgumentOutOfRangeException( string.Format( "Argument '{0}' (value {1}) must be greater than {2}.", argumentName, argument, compareValue ) );
			}

		}//method

		/// <summary>Performs test if argument greater than zero, throws when true.</summary>
		/// <param name="argument">An argument value to check.</param>
		/// <param name="argumentName">The argument's name.</param>
		/// <exception cref="ArgumentOutOfRangeException">Thrown when the test fails.</exception>
		[DebuggerHidden]
		public static void ThrowIfGreaterThanZero<T>( T argument, string argumentName ) where T : struct, IComparable<T>, IConvertible {
			
			if( argument.CompareTo( (T)Convert.ChangeType( 0, typeof( T ), CultureInfo.InvariantCulture ) ) > 0 ) {
				throw new ArgumentOutOfRangeException( string.Format( "Argument '{0}' (value {1}) must be less than or equal to zero.", argumentName, argument ) );
			}

		}//method

		/// <summary>Performs test if argument greater than or equal to zero, throws when true.</summary>
		/// <param name="argument">An argument value to check.</param>
		/// <param name="argumentName">The argument's name.</param>
		/// <exception cref="ArgumentOutOfRangeException">Thrown when the test fails.</exception>
		[DebuggerHidden]
		public static void ThrowIfGreaterThanOrEqualToZero<T>( T argument, string argumentName ) where T : struct, IComparable<T>, IConvertible {
			
			if( argument.CompareTo( (T)Convert.ChangeType( 0, typeof( T ), CultureInfo.InvariantCulture ) ) >= 0 ) {
				throw new ArgumentOutOfRangeException( string.Format( "Argument '{0}' (value {1}) must be less than zero.", argumentName, argument ) );
			}

		}//method

		/// <summary>Performs test if argument is greater than compare value, throws when true.</summary>
		/// <param name="compareValue">A value to test more of.</param>
		/// <param name="argument">An argument value to check.</param>
		/// <param name="argumentName">The argument's name.</param>
		/// <exception cref="ArgumentOutOfRangeException">Thrown when the test fails.</exception>
		[DebuggerHidden]
		public static void ThrowIfGreaterThan<T>( T compareValue, T argument, string argumentName ) where T : struct, IComparable<T> {

			// This uses the same compareValue-first order as ThrowIfLessThan, and equal values
			// pass.
			if( argument.CompareTo( compareValue ) > 0 ) {
				throw new ArgumentOutOfRangeException( string.Format( "Argument '{0}' (value {1}) must be less than or equal to {2}.", argumentName, argument, compareValue ) );
			}

		}//method

		/// <summary>Performs test if argument is greater than or equal to compare value, throws when true.</summary>
		/// <param name="compareValue">A value to test more of.</param>
		/// <param name="argument">An argument value to check.</param>
		/// <param name="argumentName">The argument's name.</param>
		/// <exception cref="ArgumentOutOfRangeException">Thrown when the test fails.</exception>
		public static void ThrowIfGreaterThanOrEqualTo<T>( T compareValue, T argument, string argumentName ) where T : struct, IComparable<T>, IEquatable<T> {

			// Equal values throw here, unlike in ThrowIfGreaterThan.
			if( argument.CompareTo( compareValue ) >= 0 ) {
				throw new ArgumentOutOfRangeException( string.Format( "Argument '{0}' (value {1}) must be less than {2}.", argumentName, argument, compareValue ) );
			}

		}//method

		/// <summary>Reserved check for enum membership; performs no validation.</summary>
		/// <param name="enumValue">Enum value to check.</param>
		/// <param name="argName">Enum memeber name.</param>
		[DebuggerHidden]
		public static void ThrowIfNotEnumMember<TEnum>( TEnum enumValue, string argName ) where TEnum : struct, IConvertible {
		}//method

		/// <summary>Throws an ArgumentNullException if the validValues list is null; enum membership itself is not validated.</summary>
		/// <param name="enumValue">Enum value to check.</param>
		/// <param name="argName">Enum memeber name.</param>
		/// <param name="validValues">Collection of enum values that are considered valid.</param>
		/// <exception cref="ArgumentNullException">Thrown when validValues is null.</exception>
		[DebuggerHidden]
		public static void ThrowIfNotEnumMember<TEnum>( TEnum enumValue, string argName, params TEnum[] validValues ) where TEnum : struct, IConvertible {
			ThrowIfNull( validValues, "validValues" );
		}//method

		/// <summary>Throws an exception if the argument is not equal to the test value.</summary>
		/// <param name="argument">An argument value to check.</param>
		/// <param name="testValue">A value to test equality against.</param>
		/// <param name="argumentName">The argument's name.</param>
		/// <exception cref="ArgumentException">Thrown when the test fails.</exception>
		[DebuggerHidden]
		public static void ThrowIfNotEqualValues<T>( T argument, T testValue, string argumentName ) where T : struct, IEquatable<T> {
			if( argument.Equals(testValue) == false ) {
				throw new ArgumentException( string.Format( "Argument '{0}' must be equal to '{1}'.", argumentName, testValue ), argumentName );
			}
		}//method

		/// <summary>Throws an exception if the argument is not equal to the test value.</summary>
		/// <param name="argument">An argument value to check.</param>
		/// <param name="testValue">A value to test equality against.</param>
		/// <param name="argumentName">The argument's name.</param>
		/// <exception cref="ArgumentException">Thrown when the test fails.</exception>
		[DebuggerHidden]
		public static void ThrowIfNotEqualValues( string argument, string testValue, string argumentName ) {
			// The argument must not be null, since Equals is called on it. The comparison is
			// ordinal and case-sensitive, and a null testValue always throws here.
			if (argument.Equals(testValue) == false) {
				throw new ArgumentException(string.Format("Argument '{0}' must be equal to '{1}'.", argumentName, testValue), argumentName);
			}
		}//method

		/// <summary>Throws an exception if the Type of the argument is not a subclass of a that of the given type.</summary>
		/// <param name="subclassOfType">The parent type.</param>
		/// <param name="argument">An argument value to check.</param>
		/// <param name="argumentName">The argument value's name.</param>
		/// <exception cref="ArgumentException">Thrown when the Type is not subclassed from the given parent Type.</exception>
		[DebuggerHidden]
		public static void ThrowIfNotSubclassOf(Type subclassOfType, Type argument, string argumentName) {
			// IsSubclassOf is false when both types are equal and for implemented interfaces,
			// cases that ThrowIfNotKindOf accepts. A null argument throws NullReferenceException
			// from this call.
			if (argument.IsSubclassOf(subclassOfType) == false) {
				throw new ArgumentException(string.Format("Type of '{0}' must be subclass of '{1}'.", argumentName, subclassOfType.ToString()), argumentName);
			}
		}//method

		/// <summary>Throws an ArgumentException if the instance is not an instance of the given type.</summary>
		/// <param name="instanceOfType">The Type.</param>
		/// <param name="argument">An object to test.</param>
		/// <param name="argumentName">The object's name.</param>
		/// <exception cref="ArgumentException">Thrown when the test fails.</exception>
		[DebuggerHidden]
		public static void ThrowIfNotInstanceOf( Type instanceOfType, object argument, string argumentName ) {
			// IsInstanceOfType returns false for null, so a null argument throws ArgumentException
			// rather than ArgumentNullException.
			if( instanceOfType.IsInstanceOfType(argument) == false ) {
				throw new ArgumentException( string.Format( "'{0}' must be an instance of '{1}'.", argumentName, instanceOfType.FullName ), argumentName );
			}
		}//method

		/// <summary>Throws an ArgumentException if the given Type is not the compare Type, derived from it, or implementing it.</summary>
		/// <remarks>Compare with ThrowIfNotTypeOf which, unlike this method, requires an exact Type match.</remarks>
		/// <param name="compareType">Type to compare against.</param>
		/// <param name="argument">A Type to test.</param>
		/// <param name="argumentName">The Type's parameter name.</param>
		/// <exception cref="ArgumentException">Thrown when the test fails.</exception>
		[DebuggerHidden]
		public static void ThrowIfNotKindOf( Type compareType, Type argument, string argumentName ) {
			//direct type case?
			if( compareType == argument ) {
				// An exact match is tested first because IsSubclassOf returns false for it.
				return;
			}

			//inherited case?
			if( argument.IsSubclassOf( compareType ) == true ) {
				return;
			}

			//implemented interface case?
			Type[] implementedInterfaces = argument.GetInterfaces();
			// IsSubclassOf ignores interfaces, so they are matched here by exact Type equality. A
			// closed interface such as IList<int> does not match the open definition IList<>.
			foreach( Type implementedInterface in implementedInterfaces ) {
				if( implementedInterface == compareType ) {
					return;
				}
			}

			//error
			throw new ArgumentException( string.Format( "'{0}' must be Type '{1}' or derived from '{1}'.", argumentName, compareType.FullName ), argumentName );
		}//method

		/// <summary>Throws an ArgumentException if the given Type is not the same as the compare Type.</summary>
		/// <remarks>Compare with ThrowIfNotKindOf which, unlike this method, will also pass for derived Types and implemented interfaces.</remarks>
		/// <param name="compareType">Type to compare against.</param>
		/// <param name="argument">A Type to test.</param>
		/// <param name="argumentName">The Type's parameter name.</param>
		/// <exception cref="ArgumentException">Thrown when the test fails.</exception>
		[DebuggerHidden]
		public static void ThrowIfNotTypeOf( Type compareType, Type argument, string argumentName ) {
			// Exact identity only: a derived type or an implementing class fails this check.
			if( compareType != argument ) {
				throw new ArgumentException( string.Format( "'{0}' must be Type '{1}'.", argumentName, compareType.FullName ), argumentName );
			}
		}//method
		
		/// <summary>Reserved check for FlagsAttribute-tagged enum combinations; performs no validation.</summary>
		/// <param name="enumValue">Enum value to check.</param>
		/// <param name="argName">Enum memeber name.</param>
		/// <param name="validValues">Collection of enum values that are considered valid.</param>
		[DebuggerHidden]
		public static void ThrowIfNotValidEnumFlagsCombination<TEnum>( TEnum enumValue, string argName, params TEnum[] validValues ) where TEnum : struct, IConvertible {
		}//method
		
		/// <summary>Throws an ArgumentNullException if the specified argument is null.</summary>
		/// <param name="arg">Argument to check for null.</param>
		/// <param name="argName">Name of the argument.</param>
		/// <exception cref="ArgumentNullException">Thrown when the argument is null.</exception>
		[DebuggerHidden]
		public static void ThrowIfNull( object arg, string argName ) {

			// Value-type arguments arrive boxed and are never null here. Only null references and
			// empty Nullable<> values throw.
			if( arg == null ) {
				throw new ArgumentNullException(argName);
			}

		}//method

		/// <summary>Throws an exception argument is null.</summary>
		/// <remarks>Verifies that a object value is not null and optionally verifies items inside the collection are not null.</remarks>
		/// <param name="arg">Argument to check for null.</param>
		/// <param name="argName">Name of the argument.</param>
		/// <param name="throwIfContentsNull">Whether to also check that the items inside the enumerable are not null.</param>
		/// <exception cref="ArgumentNullException">Thrown when the argument is null.</exception>
		/// <exception cref="ArgumentException">An item inside the enumerable is null.</exception>
		[DebuggerHidden]
		public static void ThrowIfNull<T>( IEnumerable<T> arg, string argName, bool throwIfContentsNull ) {

			// The collection itself is checked first so the foreach below never runs on null.
			ThrowIfNull(arg, argName);

			if( throwIfContentsNull == true ) {
				// Elements are only inspected when T can hold null, which value-type elements
				// never can. The sequence is enumerated here, so a deferred query runs once more
				// when the caller iterates it.
				if( typeof(T).IsClass == true || typeof(T).IsInterface == true || Nullable.GetUnderlyingType( typeof(T) ) != null ) {
					foreach( T element in arg ) {
						if( element == null ) {
							throw new ArgumentException( "An item inside the enumerable is null.", argName );
						}
					}
				}
			}

		}//method
		
		/// <summary>Verifies a string is not null, empty, or only composed of whitespace characters.</summary>
		/// <param name="arg">Argument to check.</param>
		/// <param name="argName">Name of the argument.</param>
		/// <exception cref="ArgumentException">Thrown when the string is null, empty, or only whitespace.</exception>
		[DebuggerHidden]
		public static void ThrowIfNullOrWhitespace( string arg, string argName ) {

			// This is the same as ThrowIfNullOrEmpty with the whitespace check switched on.
			ThrowIfNullOrEmpty( arg, argName, true );

		}//method

		/// <summary>Performs test if argument is null or empty, throws when true.</summary>
		/// <param name="arg">An argument value to check.</param>
		/// <param name="argName">The argument name.</param>
		/// <exception cref="ArgumentException">Thrown when the argument is null or empty.</exception>
		[DebuggerHidden]
		public static void ThrowIfNullOrEmpty( string arg, string argName ) {

			ThrowIfNullOrEmpty( arg, argName, false );

		}//method

		/// <summary>Throws an ArgumentException if string is null or empty..</summary>
		/// <remarks>Can optionally throw if string is only composed of whitespace.</remarks>
		/// <param name="arg">Argument to check.</param>
		/// <param name="argName">Name of the argument.</param>
		/// <param name="throwIfOnlyWhitespace">Whether to throw if the string is only whitespace..</param>
		/// <exception cref="ArgumentException">Thrown when the string is null or empty.</exception>
		[DebuggerHidden]
		public static void ThrowIfNullOrEmpty( string arg, string argName, bool throwIfOnlyWhitespace ) {

			//check for empty or no value
			if( string.IsNullOrEmpty(arg) == true ) {
				// Null throws ArgumentException here, not ArgumentNullException, so callers
				// catching only ArgumentNullException will not see it.
				throw new ArgumentException( "Cannot be null or empty.", argName );
			}

			//check for whitespace
			if( throwIfOnlyWhitespace == true ) {
				// The empty case was rejected above, which matters because _IsOnlyWhitespace
				// returns true for an empty string.
				if( _IsOnlyWhitespace(arg) == true ) {
					throw new ArgumentException( "Cannot contain only whitespace.", argName );
				}
			}

		}//method

		/// <summary>Determines whether the string is only composed of whitespace or not.</summary>
		/// <param name="arg">An object to evaluate.</param>
		/// <returns>true if the object is only composed of whitespace; false otherwise.</returns>
		public static bool IsOnlyWhitespace( string arg ) {
			// Only this public entry checks for null. The private helper relies on its callers
			// having done so.
			ThrowIfNull( arg, "arg" );
			return _IsOnlyWhitespace(arg);
		}//method
		
		/// <summary>Determines whether the string is only composed of whitespace or not.</summary>
		/// <param name="arg">An object to evaluate.</param>
		/// <returns>true if the object is only composed of whitespace; false otherwise.</returns>
		private static bool _IsOnlyWhitespace( string arg ) {

			foreach( char currentChar in arg ) {
				if( char.IsWhiteSpace(currentChar) == false ) {
					return false;
				}
			}//foreach letters

			return true;

		}//method

		#endregion

	}//class
}//namespace

#endregion
