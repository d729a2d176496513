/*
 * Plain data holders for a guide system: dialog text with position, alignment and a
 * click-to-continue flag; mask placement tied to a menu and widget name, with type, delay and
 * arrow position; finger placement tied to a menu and button name; and common per-guide settings.
 * Each property only reads and writes its backing field, with no checks.
 */
using UnityEngine;

//对话数据
public class DialogData
{			
	private string _dialogContent;
	public string dialogContent
	{
		get
		{
			return _dialogContent;
		}
		set
		{
			_dialogContent = value;
		}
	}
	
	private int _postion;
	public int postion
	{
		get
		{
			return _postion;
		}
		set
		{
			_postion = value;
		}
	}

    public int alignment { get; set; }
	
	private bool _clickContiune;
	public bool clickContiune
	{
		get
		{
			return _clickContiune;
		}
		set
		{
			_clickContiune = value;
		}
	}
	
}
//遮罩数据
public class MaskData
{
	private string _menuName;
	public string menuName
	{
		get
		{
			return _menuName;
 		}
		set
		{
			_menuName = value;
		}
	}
	private string _widgetName;
	public string widgetName
	{
		get
		{
			return _widgetName;
 		}
		set
		{
			_widgetName = value;
		}
	}
	private int _maskType;
	public int maskType
	{
		get
		{
			return _maskType;
 		}
		set
		{
			_maskType = value;
		}
	}
	private float _delayTime;
	public float delayTime
	{
		get
		{
			return _delayTime;
 		}
		set
		{
			_delayTime = value;
		}
	}
	
  	private int _arrowPos=0;
	public int arrowPos
	{
		get
		{
			return _arrowPos;
 		}
		set
		{
			_arrowPos = value;
		}
	}
}
//手指数据
public class FingerData
{
	private string _menuName;
	public string menuName
	{
		get
		{
			return _menuName;
 		}
		set
		{
			_menuName = value;
		}
	}
	private string _btnName;
	public string btnName
	{
		get
		{
			return _btnName;
 		}
		set
		{
			_btnName = value;
		}
	}

	private int _pos;
	public int pos
	{
		get
		{
			return _pos;
 		}
		set
		{
			_pos = value;
		}
	}
}

/// <summary>
/// Unlike the classes above, these values are public fields with no properties around them.
/// </summary>
public class GuideCommData
{
    //易变的数据
	public int guideId;
	public bool isForceGuide;
	public bool isPauseGame;
	public float autoDestroyTime;
}
