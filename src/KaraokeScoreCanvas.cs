using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class KaraokeScoreCanvas : CanvasBase
{
    public enum ScoreCanvasValues
    {
        Correct,
        Wrong,
        Excellent,
        Missed,
        Good,
        Great
    }

    [SerializeField]
    private Text _correctHit;
    [SerializeField]
    private Text _wrongHit;
    [SerializeField]
    private Text _excellentHit;
    [SerializeField]
    private Text _missedHit;
    [SerializeField]
    private Text _goodHit;
    [SerializeField]
    private Text _greatHit;
    [SerializeField]
    private Text _percentScore;
    [SerializeField]
    private Button _closeButton;
    [SerializeField]
    private BarChartUI _barChart;

    private Canvas _canvas;

    private Dictionary<ScoreCanvasValues, Text> _valueToUiMap = new Dictionary<ScoreCanvasValues, Text>();

    private void Awake()
    {
        _canvas = GetComponent<Canvas>();
        _closeButton.onClick.AddListener(() =>
        {
            // Every further press of the close button is blocked once it has been pressed.
            _closeButton.interactable = false; // Set to false so that if mashed, it doesn't keep playing noise
        });
    }

    public void AddCloseCallback(UnityAction call)
    {
        _closeButton.onClick.AddListener(call);
    }

    void Start()
    {
        _canvas.enabled = false;
        // Start keeps the canvas hidden until Show, and fills the value map, so UpdateValue before
        // Start throws on a missing key.
        _canvas.worldCamera = Camera.main;

        _valueToUiMap.Add(ScoreCanvasValues.Correct, _correctHit);
        _valueToUiMap.Add(ScoreCanvasValues.Wrong, _wrongHit);
        _valueToUiMap.Add(ScoreCanvasValues.Excellent, _excellentHit);
        _valueToUiMap.Add(ScoreCanvasValues.Missed, _missedHit);
        _valueToUiMap.Add(ScoreCanvasValues.Good, _goodHit);
        _valueToUiMap.Add(ScoreCanvasValues.Great, _greatHit);
    }

    public void UpdateValue(ScoreCanvasValues hitType, int value)
    {
        _valueToUiMap[hitType].text = value.ToString();
    }

    public void UpdatePercent(float correct, int total)
    {
        // Correct is passed as a float so that fractional penalties survive; with no notes at all
        // the score is 0.
        var percent = total > 0 ? Mathf.Clamp(correct / total * 100f, 0f, 100f) : 0f;
        _percentScore.text = percent.ToString("0.0") + "%";
    }

    public void UpdateNoteClosenessBarChart(float[] yValues, float[] xValues)
    {
        if (_barChart)
        {
            _barChart.PlotChart(yValues, xValues, true);
        }
    }

    void Update()
    {
        if (_canvas.enabled)
        {
            // Keyboard confirm goes through the same onClick, so the disabling listener and close
            // callbacks run as for a click, and like a click it does nothing once disabled.
            if (_closeButton.interactable &&
                (Input.GetButtonDown("Submit") || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space)))
            {
                _closeButton.onClick.Invoke();
            }
        }
    }

    public override void Hide()
    {
        _canvas.enabled = false;
    }

    public override void Show()
    {
        _canvas.enabled = true;
    }

    public override void Close()
    {
        Destroy(gameObject);
    }

    public override bool IsOtherInputAllowed()
    {
        // Other input is blocked while the results are showing.
        return !_canvas.enabled;
    }
}
