/*
 * Opens the privacy policy and terms windows under a set parent. Each window is created from its
 * prefab on the first request and reactivated afterwards, so a window closed by deactivating it is
 * reused rather than duplicated.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class PrivayPolicyTC : MonoBehaviour,IPointerClickHandler
{
   private TMP_Text text;

   [SerializeField]
   private Transform parent; 

   [SerializeField]
   private GameObject privacypolicyPrefab;
   [SerializeField]
   private GameObject termsAndConditionsPrefab;

   private GameObject privacyPolicyObject;
   private GameObject termsAndConditionsObject;
    // Start is called before the first frame update
    void Start()
    {
        text = GetComponent<TMP_Text>();
    }

    public void OnPointerClick(PointerEventData eventData) 
    {
      
    }

    public void OpenTermsAndConditions()
    {
        // Unity's null comparison is also true for a destroyed object, so a window that was
        // destroyed is built again from the prefab.
        if(termsAndConditionsObject==null)
        {
            termsAndConditionsObject=Instantiate(termsAndConditionsPrefab,parent);
        }
        else
        {
            termsAndConditionsObject.SetActive(true);
        }
    }

    public void OpenPrivacyPolicy()
    {
        if(privacyPolicyObject==null)
        {
            privacyPolicyObject=Instantiate(privacypolicyPrefab,parent);
        }
        else
        {
            privacyPolicyObject.SetActive(true);
        }
    }  
}
