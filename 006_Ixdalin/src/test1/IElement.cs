/*
 * Declares a timeline element; its Type is a plain int, so EventType.Bookmark needs a cast.
 */
using System;

namespace test1
{
	public enum EventType
	{
		Bookmark = 10
	}

	public interface IElement
	{
		ITimeInterval EndTime { get;set; }
		int Type { get;set; }
        string Text { get;set; }

	}
}
