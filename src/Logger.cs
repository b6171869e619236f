/*
 * A debug-build in-game console. A single persistent Console listens to Unity's log callback while
 * enabled. When the show toggle is on, each message becomes a ConsoleItem row; otherwise the
 * message is cached and the CONSOLE label is tinted by the worst severity seen. Opening the window
 * turns the cache into rows, and the clear button removes both rows and cache. ConsoleItem renders
 * one log in its color and toggles its stack trace on tap, and an FPS readout is refreshed every
 * frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Console : MonoBehaviour
{
    /// <summary>
    /// Set in Awake by the console that survives; it stays null in release builds, where every
    /// console destroys itself.
    /// </summary>
    public static Console Instance;

    public GameObject itemDummy;
    public GameObject guiLogWindow;
    public Transform contentAnchor;
    public Toggle show;
    public ScrollRect scrollRect;
    public Button clear;

    public Text fpsText;
    public Text consoleLabel;

    /// <summary>
    /// Rows currently shown; ClearLogs destroys their GameObjects.
    /// </summary>
    private List<ConsoleItem> items = new List<ConsoleItem>();

    /// <summary>
    /// Smoothed frame time in seconds, not the raw Time.deltaTime.
    /// </summary>
    private float deltaTime = 0;
    private LogType _alertType = LogType.Log;
    /// <summary>
    /// Setting this repaints the label in the matching color from colors; every LogType has an
    /// entry, so the lookup cannot miss.
    /// </summary>
    public LogType AlertType
    {
        get => _alertType;
        set
        {
            _alertType = value;
            consoleLabel.text = "<color=" + colors[_alertType] + ">CONSOLE</color>";
        }
    }

    readonly Dictionary<LogType, string> colors = new Dictionary<LogType, string>
    {
        {LogType.Log, "white"},
        {LogType.Warning, "yellow"},
        {LogType.Error, "red"},
        {LogType.Exception, "red"},
        {LogType.Assert, "red"}
    };

    private void Awake()
    {
        // Only a different console kept from before causes this one to be destroyed.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        // Release builds get no console: the object is removed before any listener is attached or
        // Instance is set.
        if(!Debug.isDebugBuild)
        {
            Destroy(gameObject);
            return;
        }

        // Keeps the console across scene loads; a console in a newly loaded scene then meets the
        // first check above and destroys itself.
        DontDestroyOnLoad(this);

        Instance = this;
        
        show.onValueChanged.AddListener(ShowWindow);
        clear.onClick.AddListener(() => ClearLogs());
        
        // Starts closed, which also resets the label to white.
        ShowWindow(false);
    }

    private void ClearLogs()
    {
        // Destroys the row objects, then empties both lists and resets the label, so nothing
        // cached appears on the next open.
        for (int i = items.Count - 1; i >= 0; i--)
        {
            Destroy(items[i].gameObject);
        }
        items.Clear();
        cachedLogs.Clear();
        AlertType = LogType.Log;
    }

    private void Update()
    {
        // Exponential moving average that moves 10% of the way to each new frame time. Example:
        // steady 0.0167 s frames settle near 16.7 ms, shown as "16.7 ms (60 fps)".
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        fpsText.text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
    }

    void ScrollToBottom()
    {
        // Vector2.zero is the bottom-left of the scroll area, so the newest row at the end is in
        // view.
        scrollRect.normalizedPosition = Vector2.zero;
    }

    void ShowWindow(bool flag)
    {
        // Opening or closing counts as seeing the alerts, so the label goes back to white either
        // way.
        AlertType = LogType.Log;
        if (flag == true)
        {
            AddAllLogsToText();

            guiLogWindow.gameObject.SetActive(true);
            ScrollToBottom();
        }
        else
        {
            guiLogWindow.gameObject.SetActive(false);
            // Cached logs were already turned into rows on open; clearing here starts a fresh
            // cache for the closed period.
            cachedLogs.Clear();
        }
    }

    void AddAllLogsToText()
    {
        // Instantiate copies the template's active state, so the hidden template is switched on
        // for the clones and off again afterwards.
        itemDummy.SetActive(true);
        foreach (Log log in cachedLogs)
        {
            AddLogToText(log);
        }
        cachedLogs.Clear();
        itemDummy.SetActive(false);
        
        scrollRect.normalizedPosition = new Vector2(0,Single.MaxValue);
    }

    public void HideWholeCanvas(bool hide)
    {
        // Only alpha changes; the CanvasGroup's interactable and raycast settings stay as they
        // are.
        GetComponent<CanvasGroup>().alpha = hide ? 0 : 1;
    }

    void AddLogToText(Log log)
    {
        GameObject go = Instantiate(itemDummy);
        go.transform.SetParent(contentAnchor, false);
        ConsoleItem item = go.GetComponent<ConsoleItem>();
        // Because colors has every LogType, each row gets a color.
        item.Setup(log, colors[log.type]);
        items.Add(item);
    }

    /// <summary>
    /// Logs are captured only while this component is enabled.
    /// </summary>
    void OnEnable() { Application.logMessageReceived += HandleLog; }
    void OnDisable() { Application.logMessageReceived -= HandleLog; }

    List<Log> cachedLogs = new List<Log>();

    void HandleLog(string message, string stackTrace, LogType type)
    {
        // Each message is prefixed with a UTC timestamp to hundredths of a second.
        Log log = new Log
        {
            message = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.ff") + " " + message,
            stackTrace = stackTrace,
            type = type,
        };
        // Window open: the row is added now. Window closed: the log is cached for the next open.
        if (show.isOn == true)
        {
            itemDummy.SetActive(true);
            AddLogToText(log);
            itemDummy.SetActive(false);
        }
        else
        {
            cachedLogs.Add(log);
            // Severity only rises: an error sets red, and a warning sets yellow only from white.
            // Example: a warning then an error ends red; an error then a warning stays red.
            if (type != AlertType)
            {
                if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
                {
                    AlertType = type;
                }
                else if (type == LogType.Warning)
                {
                    if (AlertType == LogType.Log)
                    {
                        AlertType = type;
                    }
                }
            }
        }
    }

}

/// <summary>
/// One console row; keeps its log and color so the text can be rebuilt with or without the stack
/// trace.
/// </summary>
public class ConsoleItem : MonoBehaviour 
{
    public Button stackTraceToggleButton;
    public Text text;
    private bool showStack = false;

    private Log log;
    private string color;

    private void Awake()
    {
        // Each tap flips between message only and message plus stack trace.
        stackTraceToggleButton.onClick.AddListener(() =>
        {
            showStack = !showStack;
            if (showStack == true)
            {
                SetText(true);
            }
            else
            {
                SetText(false);
            }
        });
    }

    internal void Setup(Log log, string color)
    {
        // Called once per row by Console.AddLogToText; rows start without the stack trace.
        this.color = color;
        this.log = log;
        SetText(false);
    }

    void SetText(bool withStack)
    {
        // A rich-text color tag wraps the message and, when requested, the stack trace on a new
        // line.
        text.text = "<color=" + color + ">" + log.message + (withStack == true ? "\n" + log.stackTrace : string.Empty) + "</color>";
    }

}
