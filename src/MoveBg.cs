/*
 * Moves each background layer after the camera by the camera's movement since the last frame, more
 * strongly for higher-indexed layers. This happens only once trees have been planted. Each layer
 * eases a tenth of the way toward its target each frame and stays within 30 units of where it
 * started in Awake. The start positions are stored in the same order as backgrounds, which
 * MoveBackground relies on.
 */
using System.Collections.Generic;
using UnityEngine;


//废弃
/// <summary>
/// 背景移动脚本,0.2最合理 进入一直shi移动不确定bug第一次移动出现位置会出现大变化,背景移动后,重启游戏植物移动变化不合理出现卡顿
/// </summary>
public class MoveBg : MonoBehaviour
{

    [Tooltip("随相机移动的背景；越远序号越大")]public Transform[] backgrounds;//数组背景
    float parallaxScale = 1f;

    List<Vector3> backgroundOrigins;//多个背景初始位置
    Vector3 parallax;//视差
    Vector3 moonEcart;
    Vector3 moonTarget;

    float parallaxReductionFactor = 1.2f;//视差折扣
    float smoothing = 0.1f;//平滑度
    Transform cam;//相机

    Vector3 previousCamPos;//相机上一位置

    public static bool treesHaveBeenPlanted;//检查树是否种植

    private void Awake()
    {
        cam = Camera.main.transform;

        backgroundOrigins = new List<Vector3>();
        if (backgrounds.Length != 0)//筛选背景

            foreach (Transform background in backgrounds)
            {
                backgroundOrigins.Add(background.position);
            }
    }
    void Start()
    {
        //将游戏视角位置复制给上一个位置
        previousCamPos = cam.position;


    }

    private void LateUpdate()
    {
        //植物没种则退出
        if (!treesHaveBeenPlanted)
        {
            return;
        }
        //背景不为空移动背景，按照挪动视差移动背景
        if (backgrounds != null)
        {
            MoveBackground();
        }
    }

    float backgroundTargetPosX;//临时目标值
    float backgroundTargetPosY;//迭代计算目标值

    Vector3 backgroundTargetPos;
    /// <summary>
    /// 移动背景方法
    /// </summary>
    void MoveBackground()
    {
        //分离出随相机移动视差
        parallax = (cam.position - previousCamPos) * parallaxScale;
        for (int i = 0; i < backgrounds.Length; i++)
        {


            // Layer i moves by 1.2·i + 1 times the camera's x shift and 1.2·i + 0.2 times its y
            // shift; for i = 2, a camera step of (1, 1) gives a target offset of (3.4, 2.6).
            backgroundTargetPosX = backgrounds[i].position.x + parallax.x * ((i) * parallaxReductionFactor + 1);
            backgroundTargetPosY = backgrounds[i].position.y + parallax.y * ((i) * parallaxReductionFactor + 0.2f);

            if (backgroundOrigins != null)
            {
                // backgroundOrigins[i] must belong to backgrounds[i]; the clamp keeps each layer
                // within 30 units of its start.
                backgroundTargetPosX = Mathf.Clamp(backgroundTargetPosX, backgroundOrigins[i].x - 30, backgroundOrigins[i].x + 30);
                backgroundTargetPosY = Mathf.Clamp(backgroundTargetPosY, backgroundOrigins[i].y - 30, backgroundOrigins[i].y + 30);
            }
            // Because the target is built from the current position and Lerp uses 0.1, a layer
            // actually moves a tenth of its offset per frame: 0.1 for layer 0 after a 1-unit
            // camera step.
            backgroundTargetPos = new Vector3(backgroundTargetPosX, backgroundTargetPosY, backgrounds[i].position.z);
            //限制背景视差移动
            backgrounds[i].position = Vector3.Lerp(backgrounds[i].position, backgroundTargetPos, smoothing);
        }
        previousCamPos = cam.position;


    }

}
