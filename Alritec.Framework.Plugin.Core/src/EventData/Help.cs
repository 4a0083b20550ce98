/*
 * Declares two empty EventArgs subclasses that carry no data.
 */
using System;

namespace EventData
{
    internal class StatusEventArgs : EventArgs
    {
    }
}

namespace EventNotices
{
    internal class ProgressEventArgs : EventArgs
    {
    }
}
