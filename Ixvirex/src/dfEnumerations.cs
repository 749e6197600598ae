using UnityEngine;

#region Public enumerations

/// <summary>
/// Controls the scaling behavior of text elements
/// </summary>
public enum dfTextScaleMode
{
	/// <summary>
	/// No scaling is performed
	/// </summary>
	None,
	/// <summary>
	/// Text is scaled to fit the size of the text element
	/// </summary>
	ControlSize,
	/// <summary>
	/// Text is scaled to compensate for screen resolution
	/// </summary>
	ScreenResolution,
}

/// <summary>
/// Defines how clipped controls will clip the rendering of their contents
/// </summary>
public enum dfClippingMethod
{
	/// <summary>
	/// The rendering will be clipped in software, using only the triangles that lie within the clipped area.
	/// This method is more expensive, but requires no additional draw calls.
	/// </summary>
	Software = 0,
	/// <summary>
	/// The rendering will be clipped by a shader, which will discard pixels that lie outside of the clipped area.
	/// This method clips to pixel level accuracy, but may cause the control and its children to be rendered separately,
	/// resulting in additional draw calls. (Note this is only a concern when children of the clipped control have higher
	/// RenderOrder values than their siblings.)
	/// </summary>
	Shader = 1
}

/// <summary>
/// Fill options for dfProgressBar control
/// </summary>
public enum dfFillDirection
{
	/// <summary>
	/// The bar will fill out from the left to the right
	/// </summary>
	Horizontal = 0,
	/// <summary>
	/// The bar will fill up from the bottom to the top
	/// </summary>
	Vertical = 1
}

/// <summary>
/// Controls the way that progress bar textures are stretched to fill
/// the width of the progress bar
/// </summary>
public enum dfProgressFillMode
{
	/// <summary>
	/// The texture will be stretched to fit the width of the progress bar
	/// </summary>
	Stretch = 0,
	/// <summary>
	/// The texture will be tiled to fill the width of the progress bar
	/// </summary>
	Fill = 1
}

/// <summary>
/// Manual is 0, so it is the default for an unset field.
/// </summary>
public enum dfMobileKeyboardTrigger {
	// Don't try to hide or show the keyboard
	Manual,
	// Show the keyboard when the control gets focus
	ShowOnFocus,
	// Only show the keyboard when the control receives a click
	ShowOnClick
}

/// <summary>
/// Defines how anchoring will be performed
/// </summary>
[System.Flags()]
public enum dfAnchorStyle 
{
	/// <summary>
	/// These are flags: combine them with |, e.g. Top | Left = 5.
	/// </summary>
	Top = 1,
	Bottom = 2,
	Left = 4,
	Right = 8,
	/// <summary>
	/// All is 15 = 1 + 2 + 4 + 8 and leaves out CenterHorizontal, CenterVertical and Proportional.
	/// </summary>
	All = 15,
	CenterHorizontal = 64,
	CenterVertical = 128,
	Proportional = 256,
	/// <summary>
	/// None is 0, and HasFlag(None) is always true; test a flag with (value &amp; flag) != 0.
	/// </summary>
	None = 0
}

/// <summary>
/// Layout options for dfControl instances
/// </summary>
public enum dfControlOrientation
{
	/// <summary>
	/// Horizontal is 0 and therefore the default.
	/// </summary>
	Horizontal,
	Vertical
}

public enum dfVerticalAlignment
{
	Top,
	Middle,
	Bottom
}

public enum dfPlayDirection
{
	Forward,
	Reverse
}

/// <summary>
/// Started is 3, after Playing, so comparisons such as state &gt;= Playing include Started.
/// </summary>
public enum dfTweenState
{
	Stopped,
	Paused,
	Playing,
	Started
}

/// <summary>
/// Once is 0, so an unset loop type plays once.
/// </summary>
public enum dfTweenLoopType
{
	Once,
	Loop,
	PingPong
}

/// <summary>
/// Defines how a sprite texture is rendered in the Unity scene
/// </summary>
[System.Flags]
public enum dfSpriteFlip : int
{
	/// <summary>
	/// No flipping is performed
	/// </summary>
	None = 0,
	/// <summary>
	/// The sprite will be flipped horizontally
	/// </summary>
	FlipHorizontal = 0x01,
	/// <summary>
	/// The sprite will be flipped vertically
	/// </summary>
	FlipVertical = 0x02
}

/// <summary>
/// Defines how IntersectionTest will evaluate a point or volume against a control
/// </summary>
public enum dfIntersectionType
{
	/// <summary>
	/// If not intersecting the control at all, the return value will be null
	/// </summary>
	None = 0,
	/// <summary>
	/// The return value will include only controls that contain the point/volume
	/// inside their bounding box
	/// </summary>
	Inside = 1,
	/// <summary>
	/// The return value will include any control that intersects the point/volume
	/// </summary>
	Intersecting = 2
}

/// <summary>
/// Defines how a dfControl should respond to a drag/drop event
/// </summary>
public enum dfDragDropState
{
	/// <summary>
	/// The default value - no drag/drop operation is pending
	/// </summary>
	None,
	/// <summary>
	/// The control has instigated a drag operation
	/// </summary>
	Dragging,
	/// <summary>
	/// The draggable object has been dropped within a valid control
	/// </summary>
	Dropped,
	/// <summary>
	/// The user has dropped the object onto a control that could
	/// not be accepted for some reason
	/// </summary>
	Denied,
	/// <summary>
	/// The drop operation was cancelled, e.g. when the user hits Escape
	/// </summary>
	Cancelled,
	/// <summary>
	/// The item has been dropped in an invalid location with no intersecting dfControl
	/// </summary>
	CancelledNoTarget,
};

/// <summary>
/// Several buttons can be set at once, e.g. Left | Right = 3.
/// </summary>
[System.Flags]
public enum dfMouseButtons
{
	None   = 0x0,
	Left   = 0x1,
	Right  = 0x2,
	Middle = 0x4,
}

/// <summary>
/// None is 0, so a new gesture state reads None until set.
/// </summary>
public enum dfGestureState
{
	None,
	Possible,
	Began,
	Changed,
	Ended,
	Cancelled,
	Failed,
}

/// <summary>
/// This is a 3x3 grid in row order, so the value is row * 3 + column, e.g. MiddleCenter = 1 * 3 + 1
/// = 4.
/// </summary>
public enum dfPivotPoint
{
	TopLeft,
	TopCenter,
	TopRight,
	MiddleLeft, 
	MiddleCenter, 
	MiddleRight, 
	BottomLeft, 
	BottomCenter, 
	BottomRight
}

/// <summary>
/// The member names are CSS display keywords without hyphens, e.g. inlineBlock for inline-block.
/// </summary>
public enum dfMarkupDisplayType
{
	inline,
	block,
	listItem,
	inlineBlock,
	table,
	inlineTable,
	tableRowGroup,
	tableHeaderGroup,
	tableFooterGroup,
	tableRow,
	tableColumnGroup,
	tableColumn,
	tableCell,
	tableCaption,
	none,
	inherit
}

/// <summary>
/// Baseline is 0, so an unassigned field holds Baseline, while None is 4.
/// </summary>
public enum dfMarkupVerticalAlign
{
	/// <summary>
	/// Aligns the baseline of the element with the baseline of its parents baseline
	/// </summary>
	Baseline,
	/// <summary>
	/// Aligns the top of the element with the top of its line
	/// </summary>
	Top,
	/// <summary>
	/// Aligns the middle of the element with the baseline plus one-half the x-height of its parent
	/// </summary>
	Middle,
	/// <summary>
	/// Aligns the bottom of the element with the bottom of its line
	/// </summary>
	Bottom,
	/// <summary>
	/// Default value - no vertical alignment is performed
	/// </summary>
	None
}

/// <summary>
/// Left is 0, so it is what an unset alignment field holds.
/// </summary>
public enum dfMarkupTextAlign
{
	Left,
	Right,
	Center,
	Justify
}

/// <summary>
/// None is 0, so an unset field means no decoration.
/// </summary>
public enum dfMarkupTextDecoration
{
	None,
	Underline,
	Overline,
	LineThrough
}

/// <summary>
/// None is 0, followed by en_US 1, zh_TW 2, th_TH 3, RU 4.
/// </summary>
public enum dfLanguageCode
{
	None,
	en_US,
	zh_TW,
	th_TH,
	RU
}
#endregion

#region Internal enumerations

/// <summary>
/// Internal enumeration of possible markup control tokens
/// </summary>
public enum dfMarkupTokenType
{
	/// <summary>
	/// Invalid is 0, so a default token reads as Invalid.
	/// </summary>
	Invalid,
	Text,
	Text_CJK,
	Whitespace,
	Newline,
	StartTag,
	EndTag
}
#endregion
