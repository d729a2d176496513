/*
 * Menu class deriving from URMenuBase that adds only an empty constructor.
 */
using UnityEngine;

public class TaskMenuLogic : URMenuBase
{
	public TaskMenuLogic ()
	{
	}
}
