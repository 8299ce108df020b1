/*
 * Turns its Collider off while the seed panel is open and back on when it closes, by handling
 * SeedPanel's static open and close events from Start until OnDestroy.
 */
using UnityEngine;

//获取选卡面板点击，关闭碰撞体
public class MRF_colliderOff : MonoBehaviour
{

  
    Collider c;
    void Start()
    {

        c=GetComponent<Collider>();
        SeedPanel.SeedPanelOn += ColliderOff;
        SeedPanel.SeedPanelOff += ColliderOn;
    }
      void OnDestroy()
    {
        SeedPanel.SeedPanelOn -= ColliderOff;
        SeedPanel.SeedPanelOff -= ColliderOn;
    }
    void ColliderOn()
    {
        c.enabled = true;
    }
    void  ColliderOff()
    {
        c.enabled = false;

    }
}
