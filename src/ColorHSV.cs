/*
 * Converts between RGB colours and hue, saturation and value, with hue in degrees from 0 up to 360
 * and the other channels from 0 to 1. The constructor taking a Color computes HSV once. ToColor
 * rebuilds RGB from the stored fields. GetRandomColor chains the (h, s, v) constructor and ToColor
 * for callers that hold raw HSV numbers.
 */
using UnityEngine;

class ColorHSV
{
	float h, s, v, a;

	public ColorHSV(float h, float s, float v)
	{
		this.h = h;
		this.s = s;
		this.v = v;
		this.a = 1.0f;
	}
	
	public ColorHSV(float h, float s, float v, float a)
	{
		this.h = h;
		this.s = s;
		this.v = v;
		this.a = a;
	}
	
	public ColorHSV(Color color)
	{
        float min = Mathf.Min(Mathf.Min(color.r, color.g), color.b);
        float max = Mathf.Max(Mathf.Max(color.r, color.g), color.b);
        float delta = max - min;

		v = max;
		
		if (!Mathf.Approximately(max, 0))
		{
			s = delta/max;  
		}
		else 
		{
			//if max is 0, then r = g = b = 0              
			//s = 0, h is undefined            
			s = 0;
			h = -1;
			return;
		}
		
		// Grey input has no hue, so h is set to -1; ToColor never reads it because s is 0.
		if (Mathf.Approximately(min, max))
		{
			v = max;
			s = 0;
			h = -1;
			return;
		}
		else if (color.r == max)
		{
			h = (color.g - color.b)/delta; // between yellow & magenta
		}
		else if (color.g == max)
		{
			h = 2 + (color.b - color.r)/delta; // between cyan & yellow
		}
		else
		{
			h = 4 + (color.r - color.g)/delta; // between magenta & cyan
		}
		
		// The branch value is a hue sextant, and multiplying by 60 gives degrees. For example,
		// pure blue (0,0,1) takes the last branch: 4 + 0 = 4, so h = 240.
		h *= 60;
		
		if( h < 0 )
		{
			h += 360;
		}
	}
	
	public Color ToColor()
	{
		if(s == 0)
		{
			return new Color(v, v, v, a);
		}
		
		// Splits hue into a sextant index and a fraction. For h = 240, _i = 4 and _f = 0, so t3 =
		// 0 and case 4 gives (0, 0, v), pure blue again.
		float _h = h / 60.0f;
		int _i = (int)(Mathf.Floor(_h));
		float _f = _h - _i;
		
		float _v = v;
		float t = _v * (1 - s);
		float t2 = _v * (1 - s * _f);
		float t3 = _v * (1 - s * (1 - _f));
		
		Color _c = new Color(0, 0, 0, a);
		switch (_i)
		{
		    case 0:
        		_c.r = _v;
        		_c.g = t3;
        		_c.b = t;
        		break;
    		
		    case 1:
        		_c.r = t2;
        		_c.g = _v;
        		_c.b = t;
        		break;
    		
		    case 2:
        		_c.r = t;
        		_c.g = _v;
        		_c.b = t3;
        		break;
    		
            case 3:
                _c.r = t;
                _c.g = t2;
                _c.b = _v;
                break;
                
            case 4:
                _c.r = t3;
                _c.g = t;
                _c.b = _v;
                break;
                
            default:
                _c.r = _v;
                _c.g = t;
                _c.b = t2;
                break;
        }
		
		return _c;
	}

    public static Color GetRandomColor(float h, float s, float v)
    {
        ColorHSV ch = new ColorHSV(h, s, v);
        return ch.ToColor();
    }
}
