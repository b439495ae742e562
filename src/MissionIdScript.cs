/*
 * Holds one mission's settings and UI references in public fields, with no behaviour of its own.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;


public class MissionIdScript : MonoBehaviour
{

	public int id;
	public bool sharedOnFB;
	public bool achievement;
	public string title;
	public TextMeshProUGUI StatusText;
	public TextMeshProUGUI MissionText;
	public TextMeshProUGUI ItemDescriptionText;
	public Image IconImage;
	public Image QuestionMarkImage;
	public GameObject FBShareButton;
	public string FBTitle;
	public string FBDescription;
	public string FBCaption;
	public string FBPICUrl;


}
