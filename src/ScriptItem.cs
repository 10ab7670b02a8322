/*
 * Shows an item's type as a tk2d sprite. Assigning ItemType stores the value and switches the
 * serialized sprite to the frame named by the matching lowercase string. A value with no case here
 * hides the sprite instead.
 */
using UnityEngine;

public class ScriptItem : MonoBehaviour {

	/// <summary>
	/// Must be assigned in the Inspector, because the ItemType setter uses it with no null check.
	/// </summary>
	[SerializeField] protected tk2dSprite itemTypeSprite;

	/// <summary>
	/// Backing field for ItemType; reading the property returns it with no visual side effects.
	/// </summary>
	protected FormationItem.ItemType itemType;

	// MARK: Properties

	public FormationItem.ItemType ItemType {
		get { return itemType; }
		set {
			itemType = value;
			// Re-enabled on every assignment, so a sprite whose renderer was turned off shows
			// again once it gets a listed type.
			itemTypeSprite.GetComponent<Renderer>().enabled = true;

			// Each case maps one enum member to a sprite-collection frame of the same name in
			// lowercase; SetSprite looks the frame up by that string.
			switch(itemType) {
			case FormationItem.ItemType.Brokolica :
				itemTypeSprite.SetSprite("brokolica");
				break;
			case FormationItem.ItemType.Cesnak :
				itemTypeSprite.SetSprite("cesnak");
				break;
			case FormationItem.ItemType.Cibula :
				itemTypeSprite.SetSprite("cibula");
				break;
			case FormationItem.ItemType.Huba :
				itemTypeSprite.SetSprite("huba");
				break;
			case FormationItem.ItemType.Kukurica :
				itemTypeSprite.SetSprite("kukurica");
				break;
			case FormationItem.ItemType.Oliva :
				itemTypeSprite.SetSprite("oliva");
				break;
			case FormationItem.ItemType.Paprika :
				itemTypeSprite.SetSprite("paprika");
				break;
			case FormationItem.ItemType.Paradajka :
				itemTypeSprite.SetSprite("paradajka");
				break;
			case FormationItem.ItemType.Salama :
				itemTypeSprite.SetSprite("salama");
				break;
			case FormationItem.ItemType.Slanina :
				itemTypeSprite.SetSprite("slanina");
				break;
			case FormationItem.ItemType.Sunka :
				itemTypeSprite.SetSprite("sunka");
				break;
			case FormationItem.ItemType.Syr :
				itemTypeSprite.SetSprite("syr");
				break;
			case FormationItem.ItemType.Ananas :
				itemTypeSprite.SetSprite("ananas");
				break;
			case FormationItem.ItemType.Ancovicka :
				itemTypeSprite.SetSprite("ancovicka");
				break;
			case FormationItem.ItemType.Chilli :
				itemTypeSprite.SetSprite("chilli");
				break;
			case FormationItem.ItemType.Figa :
				itemTypeSprite.SetSprite("figa");
				break;
			case FormationItem.ItemType.Losos :
				itemTypeSprite.SetSprite("losos");
				break;
			case FormationItem.ItemType.Ginger :
				itemTypeSprite.SetSprite("ginger");
				break;
			case FormationItem.ItemType.Pomaranc :
				itemTypeSprite.SetSprite("pomaranc");
				break;
			case FormationItem.ItemType.Jahoda :
				itemTypeSprite.SetSprite("jahoda");
				break;
			case FormationItem.ItemType.Hruska :
				itemTypeSprite.SetSprite("hruska");
				break;
			default :
				// Any other value, such as an integer cast outside the listed members, deactivates
				// the sprite's whole GameObject rather than leaving the previous frame visible.
				itemTypeSprite.gameObject.SetActive(false);
				break;
			}
		}
	}
}
