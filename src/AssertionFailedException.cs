/*
 * Exception whose StackTrace is captured once, at construction, with file info, skipping the
 * constructor and its caller, and ending with an explanatory note.
 */
using System;
using System.Diagnostics;

public class AssertionFailedException : Exception
{
    private readonly string alteredTrace;
    
    public override string StackTrace
    {
        get { return this.alteredTrace; }
    }

    public AssertionFailedException( string message )
        : base( message )
    {
        this.alteredTrace = new StackTrace( 2, true ) + "\n  [this stack trace has been altered to remove the first 2 frames]";
    }
}
