/*
 * Shows a small copy of a dragged UI object that follows the mouse until the left button is
 * released. Create replaces any earlier drag. On release, Update raycasts the canvas UI under the
 * cursor and passes the hits to the action set by SetUpAction. That action then either keeps the
 * result or calls FlyBack, which returns the copy to where it started and destroys it.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragItem : MonoBehaviour
{

    /// <summary>
    /// The starting position that FlyBack returns to.
    /// </summary>
    private Vector3 m_initPos;

    private GameObject m_dragObj;   //只读，提供给外部使用

    public GameObject DragObj => m_dragObj;

    private GraphicRaycaster m_graphicRaycaster;

    private UnityAction<List<RaycastResult>> m_upAction;    //当鼠标抬起时进行传入

    public static bool IsDragging = false;
    
    public static DragItem Instance;

    public static DragItem Create(GameObject obj)
    {
        DestroyInstance();
        IsDragging = true;
        
        
        Transform canvas = GameObject.Find("Canvas").transform;
        
        // The copy is parented to the object named Canvas and shrunk to 15% scale; the source
        // object itself stays where it is.
        Instance = new GameObject("DragItem", typeof(RectTransform)).AddComponent<DragItem>();
        
        Instance.transform.SetParent(canvas);

        Instance.m_graphicRaycaster = canvas.GetComponent<GraphicRaycaster>();
        Instance.m_initPos = Instance.transform.position = obj.transform.position;
        Instance.transform.localScale = 0.15f * Vector3.one;
        Instance.m_dragObj = obj;
        
        Instantiate(obj, Instance.transform);

        return Instance;
    }


    public void SetUpAction(UnityAction<List<RaycastResult>> action)
    {
        m_upAction = action;
    }
    
    //飞回去
    public void FlyBack(UnityAction action)
    {
        // The caller's action runs first when the 0.2 s return ends, and the drag object is
        // destroyed after it.
        transform.DOMove(m_initPos, 0.2f).OnComplete(()=>
        {
            action();
            DestroyInstance();
        });
    }


    public static void DestroyInstance()
    {
        if (Instance != null)
        {
            // IsDragging is reset here as well as on release, so an aborted drag does not leave it
            // set.
            IsDragging = false;
            Destroy(Instance.gameObject);
        }
    }

    private void Update()
    {
        //抬起鼠标，根据命中的信息，判断是否当前dragObj放到了卡槽或者技能槽
        if (Input.GetMouseButtonUp(0))
        {
            IsDragging = false;
            
            PointerEventData pointer = new PointerEventData(EventSystem.current){position = Input.mousePosition};
            List<RaycastResult> res = new List<RaycastResult>();
            m_graphicRaycaster.Raycast(pointer, res);
            
            // SetUpAction must have been called before the release, because the action is invoked
            // without a check.
            m_upAction(res);

        }
        
        // After a release IsDragging is false, so the copy stops following in the same frame.
        if (!IsDragging) return;

        //物体要跟随鼠标走
        Vector3 pos = Input.mousePosition;
        Vector3 worldPos = Camera.main.ScreenToWorldPoint(pos);
        worldPos.z = 0;
        transform.position = worldPos;
    }
}
