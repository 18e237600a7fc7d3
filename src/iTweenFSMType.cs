/// <summary>
/// Lowercase tween categories, numbered from all at 0 to look at 7.
/// </summary>
public enum iTweenFSMType {
	all,move,rotate,scale,shake,position,value,look
}
