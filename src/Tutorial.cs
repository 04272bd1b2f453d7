 /*
  * Swaps a tutorial Text between two inspector-set strings, one for attacking and one for
  * blinking.
  */
 using UnityEngine.UI;
using UnityEngine;

public class Tutorial : MonoBehaviour
{
    public Text description;
     public string attackText;
    public string blinkText;
    
    public void SetAttackText()
    {
        description.text = attackText;
    }

    public void SetBlinkText()
    {
        description.text = blinkText;
    }
}
