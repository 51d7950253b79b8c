using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Result popup for a finished dispatch, with optional gem and bonus rows.
/// </summary>
public class UIDispatchComplete : MonoBehaviour {

    public Button BackgroundBttn;
    public Text Gold;
    public Text Gem;
    public GameObject GemTextObj;
    public GameObject BonusObj;
    public Text BonusGold;

    public void DispatchCompleteReportUpdate()
    {
        throw new System.NotImplementedException();
    }

    public void SetZombieInformationInDispatchCompleteUIIndex(Zombie zombie, int index)
    {
        throw new System.NotImplementedException();
    }
}
