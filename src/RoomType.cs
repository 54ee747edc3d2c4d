/// <summary>
/// Kind of a room or hallway. Standard is a plain room (LayoutGenerator files it with the
/// ordinary rooms, the default case of its switch).
/// </summary>
public enum RoomType
{
	Standard,
	Start,
	Exit,
	Hallway,
	FloorPlan,
	End,
	Treasure,
	ItemStore,
	SkillStore,
	Misc
}
