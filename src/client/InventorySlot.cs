/*
 * Selects the inventory slot whose index is this GameObject's numeric name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class InventorySlot : MonoBehaviour {

	public void SlotSelected() {
		int index = int.Parse(gameObject.name);
		Controls.InventorySelect(index);
	}
}
