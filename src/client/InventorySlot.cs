using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class InventorySlot : MonoBehaviour {

	public void SlotSelected() {
		string name = gameObject.name;
		int block = int.Parse(name);
		Controls.InventorySelect(block);
	}
}
