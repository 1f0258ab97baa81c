using UnityEngine;
using UnityEngine.UI.Extensions;
using System.Linq;


#if DOTWEEN
using DG.Tweening;
#endif

public class BarChartUI : MonoBehaviour {

	[SerializeField] private GameObject _barPrefab; //bar line renderer holder prefab
	[SerializeField] private UILineRenderer _yAxisLine;
	[SerializeField] private UILineRenderer _xAxisLine;
	[SerializeField] private float _barWidthMultiplier = 1.0f;
	[SerializeField] private Gradient _barColourGradient;

	private RectTransform _rectTransform;
	private UILineRenderer[] _bars;
	private float[] _finalYPositions;

	void Awake() {
		_rectTransform = GetComponent<RectTransform>();
	}
	// Use this for initialization
	void Start () {
		
	}

	public void ClearChart() {
		if (_bars != null && _bars.Length > 0) {
			foreach (var bar in _bars) {
				Destroy(bar.gameObject);
			}
		}
	}

	public void PlotChart(float[] values, float[] xAxis, bool animate) {
		ClearChart();

		if(values.Length <= 0 || xAxis.Length <= 0)
			return; //we nothing to plot :(

		var yMin = Mathf.Min(0f, values.Min());
		var yMax = values.Max();
		if(yMax <= yMin)
			yMax = yMin + 1f; //flat values still get a unit range, so no zero division below

		var xMin = Mathf.Min(0f, xAxis.Min());
		var xMax = xAxis.Max();

		_bars = new UILineRenderer[values.Length];
		_finalYPositions = new float[values.Length];

		float yMid = yMin + (yMax-yMin)/2f;
		float y0 = 0.5f + 1f*(0f - yMid)/(yMax-yMid)/2f;
		_xAxisLine.Points = new Vector2[]{new Vector2(0f,y0), new Vector2(1f,y0)}; //resize x axis

		float xMid = xMin + (xMax-xMin)/2f;
		float x0 = 0.5f + 1f*(0f - xMid)/(xMax-xMid)/2f;
		_yAxisLine.Points = new Vector2[]{new Vector2(x0,0f), new Vector2(x0,1f)}; //resize y axis

		for (int i = 0; i < values.Length; i++) {

			GameObject barObj = Instantiate(_barPrefab, Vector3.zero, Quaternion.identity);
			barObj.transform.SetParent(_rectTransform, false);

			RectTransform barRect = barObj.GetComponent<RectTransform>();
			barRect.anchoredPosition = new Vector2(0, 0);

			//work out line normalised x position
			var line = barObj.GetComponent<UILineRenderer>();
			_bars[i] = line;

			var xpos = 0.5f + 1f*(xAxis[i] - xMid)/(xMax-xMid)/2f;
			var ypos = 0.5f + 1f*(values[i] - yMid)/(yMax-yMid)/2f;
			var ystart = y0;

			_finalYPositions[i] = ypos;

			line.Points = new Vector2[]{new Vector2(xpos,ystart), new Vector2(xpos, animate?ystart:ypos)};

			if(animate) {
#if DOTWEEN
				DOTween.To(() => line.Points[1].y, (val) => { line.Points[1].y=val; line.SetVerticesDirty(); } , ypos, 1.2f)
				.SetDelay(Mathf.Abs(i-values.Length/2f) * 0.2f);
#endif
			}

			var colInd = Mathf.Abs(i-values.Length/2f)/(values.Length/2f);
			line.color = _barColourGradient.Evaluate(colInd);

			var wthMlt = _barWidthMultiplier*(_rectTransform.rect.width / values.Length);
			line.LineThickness = wthMlt;
		}
	}
}
