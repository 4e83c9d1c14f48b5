/// <summary>
/// Eight tween kinds; all is first at value zero, followed by move through look.
/// </summary>
public enum iTweenFSMType {
	all,
    move,
    rotate,
    scale,
    shake,
	position,
	value,
	look
}
