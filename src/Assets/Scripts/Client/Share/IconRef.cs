/*
 * Finds a sprite by name among this component's assigned icons.
 */
using UnityEngine;
using System.Linq;

public class IconRef : SparkBehaviour {
    public Sprite[] m_Icons;

	public Sprite GetIcon(string icon)
    {
        return m_Icons.SingleOrDefault(s => s.name == icon);
    }
}
