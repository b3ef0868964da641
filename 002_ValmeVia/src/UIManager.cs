/*
 * A lazily created singleton that runs a stack of UI panels. On construction it reads the
 * "ConfigFile/panels" JSON from Resources into a table that maps panel type to prefab path.
 * UIPanelInfo turns each entry's type name into the enum after deserialization. PushPanel pauses
 * the current top panel and can also destroy or hide it. It then takes the requested panel from
 * the cache, or instantiates it under the panel root, enters it and pushes it. PopPanel exits the
 * top panel and resumes the one below. The manager also gives a vertical offset worked out from
 * the canvas height.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using ValmeVia.Framework.EnumSet;

[Serializable]
public class UIPanelInfo : ISerializationCallbackReceiver
{
    /// <summary>
    /// Not written by JsonUtility. It is filled from panelTypeString after deserializing.
    /// </summary>
    [NonSerialized]
    public UIPanelType panelType;
    public string panelTypeString;
    public string path;
    //反序列化之后会调用此方法
    public void OnAfterDeserialize()
    {
        // Enum.Parse throws if the string does not match an enum member name. The match is
        // case-sensitive.
        panelType = (UIPanelType)Enum.Parse(typeof(UIPanelType), panelTypeString);
    }

    //序列化之前会调用此方法
    public void OnBeforeSerialize()
    {
    }
}

public class UIManager
{
    private static UIManager _instance;
    /// <summary>
    /// The first access creates the instance, and the constructor loads the panel table at that
    /// point.
    /// </summary>
    public static UIManager S
    {
        get
        {
            if (_instance == null)
            {
                _instance = new UIManager();
            }
            return _instance;
        }
    }

    //panelType和路径描述字典，相当于配置表
    private Dictionary<UIPanelType, string> _panelPathDict;
    //缓存已生成的panel
    private Dictionary<UIPanelType, BasePanel> _panelDict;
    //panel栈
    private Stack<BasePanel> _panelStack;

    private Transform _canvasTransform;
    public Transform _CanvasTrans
    {
        get
        {
            if (_canvasTransform == null)
            {
				GameObject canvasObj = GameObject.Find("PanelRoot");
				// Falls back to the "UICamera" object when "PanelRoot" is not found. The transform
				// found is cached after the first lookup.
				if(canvasObj == null) canvasObj = GameObject.Find("UICamera");
                _canvasTransform = canvasObj.transform;
            }
            return _canvasTransform;
        }
    }

    private UnityEngine.RectTransform _canvas;
    private float? _deltaY;
    public float _deltaPosY
    {
        get
        {
            if (_deltaY == null)
            {
                GameObject canvasObj = GameObject.Find("Canvas");
                _canvas = canvasObj.GetComponent<RectTransform>();
                // Half of the canvas height above the 750 reference. For example, a height of 1334
                // gives 292. It is computed only on the first get, unless set before it.
                _deltaY = (_canvas.sizeDelta.y - 750) / 2f;
            }
            return _deltaY.Value;
        }
        set
        {
            _deltaY = value;
        }
    }

    private UIManager()
    {
        ParseUIPanelTypeJson();
    }

    public BasePanel PushPanel(UIPanelType panelType, bool isHideTop = false, bool isDestroyTop = false)
    {
        if (_panelStack == null)
            _panelStack = new Stack<BasePanel>();

        //判断一下栈里面是否有页面
        if (_panelStack.Count > 0)
        {
			BasePanel topPanel = _panelStack.Peek();
			// OnPause runs on the old top panel even when it is then destroyed or hidden.
			// Destroying also pops it, so PopPanel will never resume it.
			topPanel.OnPause();
			if(isDestroyTop){
				_panelStack.Pop();
				topPanel.BeDestroy();
			}
			if(isHideTop)
				topPanel.BeHide();
        }

        BasePanel panel = GetPanel(panelType);
        // A type already on the stack is pushed again as the same cached instance. Pushing A, B, A
        // leaves one A object in two stack slots.
        panel.OnEnter();
        _panelStack.Push(panel);

		return panel;
    }

    public void PopPanel()
    {
        if (_panelStack == null)
            _panelStack = new Stack<BasePanel>();
        if (_panelStack.Count <= 0)
        {
            return;
        }

        //关闭栈顶页面的显示
        BasePanel topPanel = _panelStack.Pop();
        topPanel.OnExit();

        // Once the stack is empty there is nothing to resume.
        if (_panelStack.Count <= 0)
        {
            return;
        }

        BasePanel newTopPanel = _panelStack.Peek();
        newTopPanel.OnResume();
    }

    private BasePanel GetPanel(UIPanelType panelType)
    {
        if (_panelDict == null)
            _panelDict = new Dictionary<UIPanelType, BasePanel>();

        BasePanel panel = _panelDict.TryGet(panelType);

        if (panel == null)
        {
            string path = _panelPathDict.TryGet(panelType);
            // The path is relative to a Resources folder and comes from the JSON config.
            GameObject panelPrefab = Resources.Load(path) as GameObject;
            GameObject panelObj = GameObject.Instantiate(panelPrefab);
            // Passing false keeps the prefab's local layout under the canvas. Each type is
            // instantiated once and then reused from _panelDict, or instantiated again in place of
            // a destroyed one.
            panelObj.transform.SetParent(_CanvasTrans, false);
            _panelDict[panelType] = panelObj.GetComponent<BasePanel>();
            return panelObj.GetComponent<BasePanel>();
        }
        else
        {
            return panel;
        }
    }

    [Serializable]
    class UIPanelTypeJson
    {
        /// <summary>
        /// JsonUtility maps JSON keys to fields by name, so the config's array key must be
        /// "infoList".
        /// </summary>
        public List<UIPanelInfo> infoList;
    }

    private void ParseUIPanelTypeJson()
    {
        _panelPathDict = new Dictionary<UIPanelType, string>();

        TextAsset panelsText = Resources.Load<TextAsset>("ConfigFile/panels");
        UIPanelTypeJson jsonObject = JsonUtility.FromJson<UIPanelTypeJson>(panelsText.text);
        foreach (var item in jsonObject.infoList)
        {
            // Dictionary.Add throws if the config lists the same panel type twice.
            _panelPathDict.Add(item.panelType, item.path);
        }
        panelsText = null;

    }
}
