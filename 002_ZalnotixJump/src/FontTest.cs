using UnityEngine;

public class FontTest : MonoBehaviour {

	public SpriteText desc_bold;
	public SpriteText font_name;
	public SpriteText friend;

	void Start(){
		// Each label shows the same glyph sequence in its own font, with the currency signs passed
		// through Extensions.CurrencyFontFix.
		desc_bold.Text = "X" + "\x0085" + "X" + "\x0084" + "X" + "\x0087" + "X" + "\x0086" + "X" + "\x0088" + "X" + "\x0089" + "X" + Extensions.CurrencyFontFix("$£¥€");
		font_name.Text = "X" + "\x0085" + "\x0084" + "I" + "\x0087" + "\x0086" + "I" + "\x0088" + "\x0089" + "X" + Extensions.CurrencyFontFix("$£¥€");
		friend.Text = "x" + "\x0085" + "\x0084" + "i" + "\x0087" + "\x0086" + "i" + "\x0088" + "\x0089" + "x" + Extensions.CurrencyFontFix("$£¥€");

	}
	

}
