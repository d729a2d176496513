using UnityEngine;

public class TaskManager : SparkSingleton<TaskManager> 
{
	
	void Start ()
	{

	}

	void Update ()
	{

	}

}
