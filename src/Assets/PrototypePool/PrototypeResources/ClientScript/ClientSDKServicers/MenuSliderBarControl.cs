/*
 * Animates a UISlider in one of two ways, a fill from 0 started by InitValue or a rate-driven move
 * from the current value started by LerpValue, with both advanced in Update. Both use unscaled
 * time, so they keep running while timeScale is 0. Both share tweenTime, and each start resets it.
 * During a lerp, the notifiyObj label can show the value as "current/base".
 */
using UnityEngine;
using System.Collections;

public class MenuSliderBarControl : SparkBehaviour {

    public GameObject notifiyObj;

    public enum NotifyTextType
    {
        None,
        ValueByBase,
        ValuePrecent,
    }

    float _targetSliderValue;
    public UISlider _slider;
    bool tweenValue = false;
    float tweenTime = 0;

    UILabel itemLabel;
    /// <summary>
    /// The value is clamped to 0..maxValue and then normalized: value 30 with max 100 gives 0.3,
    /// and value 150 gives 1.0. With tween set, Update fills the slider from 0; without it, the
    /// value is applied at once.
    /// </summary>
    public void InitValue(int value,int maxValue,string text,bool tween)
    {
        itemLabel = notifiyObj.GetComponent<UILabel>();
        itemLabel.text = text;
        int trueValue = (value < 0) ? 0 : (value > maxValue) ? maxValue : value;
        _targetSliderValue = (float)trueValue / (float)maxValue;
        if (_slider == null)
        {
            _slider = GetComponent<UISlider>();
        }
        tweenValue = tween;
        if (tween)
            tweenTime = 0;
        else
            _slider.value = _targetSliderValue;
    }

    void Update()
    {
        if (tweenValue)
        {
            tweenTime += Time.unscaledDeltaTime;
            // Mathf.Lerp clamps t at 1, so the fill reaches its target after about one second of
            // unscaled time, and the check below then ends it.
            _slider.value = Mathf.Lerp(0, _targetSliderValue, tweenTime);
            if (_slider.value >= _targetSliderValue)
                tweenValue = false;
        }
        if(lerpValue)
        {
            // A _lerpRate of 2 completes the move in about half a second.
            tweenTime += _lerpRate * Time.unscaledDeltaTime;

            //减少
            if(_fromValue > _toValue)
            {
                // When the value decreases, interpolation runs on the mirrored values 1 - v and is
                // converted back. The move ends once the slider reaches or passes _toValue.
                float lerped = Mathf.Lerp(1 - _fromValue, 1 - _toValue, tweenTime);
                _slider.value =  1 - lerped;
                if(_slider.value <= _toValue)
                    lerpValue = false;                
            }
            //增加
            else
            {
                float lerped = Mathf.Lerp(_fromValue, _toValue, tweenTime);
                _slider.value = lerped;
                if (_slider.value >= _toValue)
                    lerpValue = false;
            }
            if(_type == NotifyTextType.ValueByBase)
            {
                // The fraction is scaled by the base and truncated: 0.42 with base 50 shows
                // "21/50".
                itemLabel.text = ((int)(_slider.value * (float)_baseValue)).ToString() + "/" + _baseValue.ToString();
            }
        }
    }


    float _toValue;
    float _fromValue;

    bool lerpValue = false;    
    float _baseValue;
    NotifyTextType _type;
    /// <summary>
    /// Begins a move from the slider's current value, which needs _slider to be already assigned.
    /// The coroutine yields once per frame until Update finishes the move or EndLerp is called, so
    /// a caller can yield on it.
    /// </summary>
    public IEnumerator LerpValue(float toValue,float baseValue,NotifyTextType type,float lerpRate)
    {
        _toValue = toValue;
        _fromValue = _slider.value;
        _baseValue = baseValue;
        _lerpRate = lerpRate;
        _type = type;

        tweenTime = 0;
        lerpValue = true;
        if (type != NotifyTextType.None)
        {
            itemLabel = notifiyObj.GetComponent<UILabel>();
        }

        while(lerpValue)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Leaves the slider at whatever value it has reached.
    /// </summary>
    public void EndLerp()
    {
        lerpValue = false;
    }

    float _lerpRate = 1f;
}
