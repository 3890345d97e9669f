/*
 * Searches for a width that avoids a short last word on its own line, in edit mode as well as in
 * play mode. Whenever the text changes, CompileMultilineMessage steps a size from MaxSize down
 * toward MinSize. Depending on ScaleType, that size is the box width, the font size or the side
 * margins. It re-measures the mesh at each step and keeps the size with the best GetWidowScore.
 * With MinSizeByDefault, text narrower than the box then shrinks the box to fit it.
 */
using UnityEngine;
using TMPro;

namespace Game.UI
{
  [RequireComponent(typeof(TextMeshProUGUI))]
  [ExecuteAlways]
  public class TextMeshProWidowPreventer : MonoBehaviour
  {
    public enum ScaleTypes
    {
      BoxSize,
      TextSize,
      Margin
    }

    [Tooltip("Box Size: it resizes the box size to avoid widows.\nText size: it scales text size\nMargin: it increases margin. MinSize/MaxSize are supposed to be <= 0")]

    [SerializeField]
    protected ScaleTypes ScaleType;

    [Tooltip("If the text size is smaller than the max width, it reduces the size up to MinSize")]
    [SerializeField]
    protected bool MinSizeByDefault;
    [SerializeField]
    protected float MinSize = 100;
    [SerializeField]
    protected float MaxSize = 1400;

    [Range(0, 1)]
    [SerializeField]
    protected float WidowThreshold = 0.2f;
    
    private TextMeshProUGUI textComponent;
    private RectTransform rectTrasform;

    private string currentText;
    /// <summary>
    /// Search step for box and margin sizes, and padding added to the preferred width.
    /// </summary>
    private const int DELTA = 10;

    void OnEnable()
    {
      textComponent = this.GetComponent<TextMeshProUGUI>();
      rectTrasform = this.GetComponent<RectTransform>();
    }

    void LateUpdate()
    {
      RecalculateTextWrap();
    }

    public void RecalculateTextWrap()
    {
      // Only a change of text triggers a new search; changes to sizes or settings alone do not.
      if (currentText == textComponent.text)
      {
        return;
      }

      currentText = textComponent.text;
      CompileMultilineMessage(MinSize, MaxSize);

      if (MinSizeByDefault)
      {
        if (textComponent.textInfo.lineCount >= 1 && textComponent.preferredWidth < rectTrasform.sizeDelta.x)
        {
          if (ScaleType == ScaleTypes.TextSize)
          {
            Debug.LogError("Option TextSize is incompatible with MinSizeByDefault");
            return;
          }
          // For example, preferredWidth 300 with MinSize 100 and MaxSize 1400 gives a box width of
          // 310.
          var newSize = Mathf.Clamp(textComponent.preferredWidth + DELTA, MinSize, MaxSize);
          UpdateSize(newSize);
        }
      }
    }

    public void CompileMultilineMessage(float minSize, float maxSize)
    {
      // Steps by 1 for font size and by DELTA otherwise. Sizes 1400 down to 100 at DELTA 10 take
      // at most 131 tries. The search stops early when a size scores a perfect 1.
      float current_size = maxSize;
      UpdateSize(current_size);

      float max_score = 0f;
      float best_width = current_size;

      while (true)
      {
        float current_score = GetWidowScore();

        // The comparison is strict, so on a tie the larger size tried earlier wins. If no score
        // exceeds 0, maxSize is restored.
        if (current_score > max_score)
        {
          best_width = current_size;
          max_score = current_score;
        }

        if (current_score == 1f || current_size <= minSize)
        {
          break;
        }

        if (ScaleType == ScaleTypes.TextSize)
        {
          current_size = Mathf.MoveTowards(current_size, minSize, 1);
        }
        else
        {
          current_size = Mathf.MoveTowards(current_size, minSize, DELTA);
        }

        UpdateSize(current_size);
      }

      UpdateSize(best_width);
    }


    private void UpdateSize(float size)
    {
      if (ScaleType == ScaleTypes.TextSize)
      {
        textComponent.fontSize = size;
      }
      else if (ScaleType == ScaleTypes.BoxSize)
      {
        rectTrasform.sizeDelta = new Vector2(size, rectTrasform.sizeDelta.y);
      }
      else if (ScaleType == ScaleTypes.Margin)
      {
        // The size is negated before being applied as the left and right offsets.
        rectTrasform.SetLeft(-size);
        rectTrasform.SetRight(-size);
      }

      // Forces the mesh update so that textInfo reflects the new size before GetWidowScore reads
      // line lengths.
      textComponent.ForceMeshUpdate();
    }

    private bool IsRelativeToWindow(RectTransform rectTrasform)
    {
      //Established a sizeDelta relative to the window extension; it is resized to keep the same propotion
      return rectTrasform.anchorMax.x == 1 && rectTrasform.anchorMin.x == 0;
    }

    private bool HasSize(RectTransform rectTrasform)
    {
      return rectTrasform.anchorMax.x == rectTrasform.anchorMin.x;
    }

    private bool HasWidow()
    {
      return GetWidowScore() == 1f;
    }

    /// <summary>
    /// Returns the smallest visible line length divided by delta, capped at 1. Delta is the longest
    /// line times WidowThreshold, but at least 20. For example, with a longest line of 500 and
    /// threshold 0.2, delta is 100, so a 40-wide last line scores 0.4. Single-line text scores 1.
    /// </summary>
    private float GetWidowScore()
    {
      if (!TextMeshExtensions.HasWhitespaces())
      {
        //If there are no whitespaces, is single word, big _and_ displayed on the unique line, does not consider a widow
        return 1f;
      }

      if (textComponent.textInfo.lineCount < 2)
      {
        return 1f;
      }

      int lineCount = textComponent.textInfo.lineCount;
      float max_width = float.MinValue;
      TMP_LineInfo[] lineInfo = textComponent.textInfo.lineInfo;
      for (int i = 0; i < lineCount; ++i)
      {
        float length = lineInfo[i].length;
        max_width = max_width < length ? length : max_width;
      }

      // Set the base score at the worst possible score (100%)
      var score = 1.0f;

      // Evaluate the score of each line as percentege of how is far from the MAX width
      for (int line = 0; line < lineCount; ++line)
      {
        float delta = (max_width * WidowThreshold < 20) ? 20f : max_width * WidowThreshold;

        TMP_LineInfo info = lineInfo[line];
        float length = info.length;

        //Only relevant for lines with real content
        if (info.visibleCharacterCount != 0)
        {
          var line_score = length / delta;

          if (line_score < score)
          {
            score = line_score;
          }
        }

      }

      return score;
    }
  }

}
