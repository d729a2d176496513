/*
 * Shows a shared description popup while this object is held down. setValue stores the id, type
 * and holder id. On press, the sibling named DescribeBorderMenu is found once, filled in and
 * placed above this button. On release it is hidden.
 */
using UnityEngine;

public class PressBtnInfomation : SparkBehaviour {

    private int _id;
    private int _type;
    private int _holderId;
    private bool _isHero;

    private GameObject _descMenu;
    private DescribeBorderMenuLoigc _logic;

    public void setValue(int id, int type, int holderId, bool isHero = false)
    {
        _id = id;
        _type = type;
        _holderId = holderId;
        _isHero = isHero;
    }

	void OnPress(bool State)
	{
		if (State)
		{
            if (_descMenu == null)
            {
                _descMenu = transform.parent.FindChild("DescribeBorderMenu").gameObject;
            }
            if (_logic == null)
            {
                _logic = _descMenu.GetComponent<DescribeBorderMenuLoigc>();
            }
            _descMenu.SetActive(true);
            _logic.setInfo(_id, _type, _holderId);

            // Places the popup at x 87, one sprite height above this button, and moves its arrow
            // to 83 units left of this button's x.
            _descMenu.transform.localPosition = new Vector3(87,
                (transform.localPosition.y + transform.GetComponent<UI2DSprite>().height) , 0);
            var arrow = _logic.transform.FindChild("arrow");
            arrow.transform.localPosition = new Vector3(transform.localPosition.x - 83, arrow.transform.localPosition.y, 0);
        }
		else
		{
			_descMenu.gameObject.SetActive(false);
        }
	}
}
