/*
 * Carries the message for a failed or out-of-range currency conversion and adds no members of its
 * own.
 */
using System;

namespace Exceptions
{
	internal class CurrencyConversionException : Exception
	{
		public CurrencyConversionException(string message) : base(message)
		{
		}
	}
}
