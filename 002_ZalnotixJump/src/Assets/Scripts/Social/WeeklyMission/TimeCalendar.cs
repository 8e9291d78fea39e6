/*
 * Declares an empty class with no members in the weekly mission namespace.
 */
namespace Assets.Scripts.Social.WeeklyMission {
	class TimeCalendar {

	}
}
