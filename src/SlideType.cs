/*
 * Serializable slide directions, four inward then four outward; InFromLeft is 0.
 */
using System;

[Serializable]
public enum SlideType {
    InFromLeft,
	InFromRight,
	InFromBottom,
	InFromTop,
	OutToLeft,
	OutToRight,
	OutToBottom,
	OutToTop
}
