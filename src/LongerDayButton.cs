/*
 * Shows how many of myObject the player holds. On click it asks SeedPanel to extend by longerDays
 * days and records myObject as ObjectsMaster.beUsedObject. Amount runs on enable and on each
 * ObjectsChange event, and it hides the whole GameObject while the count is below minAmount.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 点击调用，跟海瓶那边耦合了
/// </summary>
public class LongerDayButton : MonoBehaviour
{
    public int longerDays = 1;
    [Tooltip("小于该值不显示")]
    public int minAmount = 1;

    public Objects myObject;
    Button button;
    protected Text amount;
    protected int num;

    protected virtual void Awake()
    {
        if (GetComponentInChildren<Text>() != null)
        {
            amount = GetComponentInChildren<Text>();
        }
        button = GetComponent<Button>();
        button.onClick.AddListener(Longer);
        ObjectsMaster.ObjectsChange += Amount;
    }

    protected virtual void OnDestroy()
    {
        ObjectsMaster.ObjectsChange -= Amount;
    }

    void OnEnable()
    {
        Amount();
    }

    protected virtual void Amount()
    {
        num = 0;
        // A missing key leaves num at 0, which is shown as "0".
        if (ObjectsMaster.all_my_objects.TryGetValue(myObject, out num))
        {
            if(amount != null)
            amount.text = num.ToString();
        }
        else
        {
            if (amount != null)
            amount.text = "0";
        }

        if (num < minAmount)
        {
            // The ObjectsChange subscription lasts until OnDestroy, so a later change can bring
            // the object back through the else branch.
            gameObject.SetActive(false);
            return;
        }
        else
        {
            gameObject.SetActive(true);
        }
    }

    protected virtual void Longer()
    {
        if (num < minAmount)
            return;

        // The item is only marked as used here; ObjectsMaster.RemoveObject returns early unless
        // beUsedObject is set.
        SeedPanel.instance.CacheSeedPanel();
        SeedPanel.instance.LongerHowManyDays(longerDays);
        ObjectsMaster.beUsedObject = myObject;
    }
}
