/*
 * List row that shows a name and level and reports its id when tapped. Set stores the id, copies
 * it into the UIListItemContainer's Data and writes the label; a tap then invokes OnSelect with
 * that id if a handler is attached.
 */
using UnityEngine;

public class poUpListItem : MonoBehaviour {
				public delegate void dOnSelect(int id);
				
				public dOnSelect OnSelect;
				
				//' object properties
				public UIButton 	btn_Input = null;
				public SpriteText 	lbl_Lvl = null;
				public GameObject	anchor_Pic = null;
				
				int id;
				
				//' object oper
				void Awake () {
								// controls event bindings
								btn_Input.SetInputDelegate(OnBtn_InputInput);
								
				}
				
				public void Set(int id, string name, int lvl){
								this.id = id;
								GetComponent<UIListItemContainer>().Data = id;
								lbl_Lvl.Text = name + " " + lvl;
				}
				
				private void OnBtn_InputInput ( ref POINTER_INFO ptr ) {
								if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
												if(OnSelect != null)
																OnSelect(id);
								}	
				}

}
