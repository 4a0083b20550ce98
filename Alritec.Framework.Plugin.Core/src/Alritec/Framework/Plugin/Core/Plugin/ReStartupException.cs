/*
 * Declares an exception type that adds nothing beyond a message.
 */
using System;

namespace Alritec.Framework.Plugin.Core.Plugin
{
	public class ReStartupException : Exception
	{
		/// <summary>
		/// The message goes unchanged to the base Exception constructor.
		/// </summary>
		public ReStartupException(string msg) : base(msg)
		{
		}
	}
}
