/*
 * Holds one touch event: its type, position, movement and speed, pinch data, and the component it
 * concerns. The TOUCHEVENT_ names alias the TYPE_ codes. IsPositive picks out the types where the
 * touch is down on or moving over a component. Init clears an instance in place.
 */
namespace bririlin.unity.surface
{
    public class TouchEvent {
        public const int TYPE_DOWN = 0;
        public const int TYPE_UP = 1;
        public const int TYPE_ENTER = 2;
        public const int TYPE_LEAVE = 3;
        public const int TYPE_MOVE = 4;
        public const int TYPE_CLICK = 5;
        public const int TYPE_LOST = 6;
        public const int TYPE_DRAG = 7;
        public const int TYPE_GRID_DRAG = 8;
        public const int TYPE_CELL_DRAG = 9;
        public const int TYPE_CANCEL = 10;
        public const int TYPE_PINCH_START = 11;
        public const int TYPE_PINCH = 12;
        public const int TYPE_ON = 13;

        // Event names the surfaces use, each one of the types above.
        public const int TOUCHEVENT_PRESS = TYPE_DOWN;
        public const int TOUCHEVENT_UP = TYPE_UP;
        public const int TOUCHEVENT_CHECKIN = TYPE_ENTER;
        public const int TOUCHEVENT_RELEASE = TYPE_LEAVE;
        public const int TOUCHEVENT_DRAGIN = TYPE_MOVE;
        public const int TOUCHEVENT_CLICK = TYPE_CLICK;
        public const int TOUCHEVENT_RELEASEOUT = TYPE_LOST;
        public const int TOUCHEVENT_DRAG = TYPE_DRAG;
        public const int TOUCHEVENT_DRAG_GRID = TYPE_GRID_DRAG;
        public const int TOUCHEVENT_DRAG_CELL = TYPE_CELL_DRAG;
        public const int TOUCHEVENT_CANCEL = TYPE_CANCEL;
        public const int TOUCHEVENT_PINCH_START = TYPE_PINCH_START;
        public const int TOUCHEVENT_PINCH = TYPE_PINCH;
        public const int TOUCHEVENT_CHECK = TYPE_ON;
        
        public int type;
        public int x;
        public int y;
        public int dx;
        public int dy;
        public float speedX;
        public float speedY;
        
        public int pinch; // 前進状態から　0:等大 正:拡大 負:縮小
        /// <summary>
        /// The pinch point arrays are not created here; Init only zeros them when present and keeps
        /// their shapes.
        /// </summary>
        public int[][] pinchPointBegin_;
        public int[][] pinchPointNow_;

        public TouchComponent component;

        public TouchEvent()
        {
            Init();
        }
        /// <summary>
        /// Sets type and component after Init, leaving everything else cleared.
        /// </summary>
        public TouchEvent(int type, TouchComponent component)
        {
            Init();
            this.type = type;
            this.component = component;
        }
        /// <summary>
        /// Zeros every field and clears the pinch arrays element by element rather than replacing
        /// them, so references held elsewhere stay valid and read zeros.
        /// </summary>
        public void Init()
        {
            component = null;
            type = 0;
            x = 0;
            y = 0;
            dx = 0;
            dy = 0;
            speedX = 0;
            speedY = 0;
            pinch = 0;
            if (pinchPointBegin_ != null)
            {
                for (int i = 0; i < pinchPointBegin_.Length; i++)
                {
                    for (int j = 0; j < pinchPointBegin_[i].Length; j++)
                    {
                        pinchPointBegin_[i][j] = 0;
                    }
                }
            }
            if (pinchPointNow_ != null)
            {
                for (int i = 0; i < pinchPointNow_.Length; i++)
                {
                    for (int j = 0; j < pinchPointNow_[i].Length; j++)
                    {
                        pinchPointNow_[i][j] = 0;
                    }
                }
            }
        }
        
        /// <summary>
        /// With no component it returns only the base string and a marker. Otherwise it gives the
        /// type name and the component's id and value, e.g. TouchEvent:TYPE_CLICK (3,0). Any type
        /// not named in the chain prints as NONE[n].
        /// </summary>
        public override string ToString() {
            if (component == null) return base.ToString() + ":component=";

            string type = "";
            if (this.type == TYPE_DOWN) type = "TYPE_DOWN";
            else if (this.type == TYPE_UP) type = "TYPE_UP";
            else if (this.type == TYPE_ENTER) type = "TYPE_ENTER";
            else if (this.type == TYPE_LEAVE) type = "TYPE_LEAVE";
            else if (this.type == TYPE_MOVE) type = "TYPE_MOVE";
            else if (this.type == TYPE_CLICK) type = "TYPE_CLICK";
            else if (this.type == TYPE_LOST) type = "TYPE_LOST";
            else if (this.type == TYPE_DRAG) type = "TYPE_DRAG";
            else if (this.type == TYPE_GRID_DRAG) type = "TYPE_GRID_DRAG";
            else if (this.type == TYPE_CELL_DRAG) type = "TYPE_CELL_DRAG";
            else if (this.type == TYPE_CANCEL) type = "TYPE_CANCEL";
            else if (this.type == TYPE_ON) type = "TYPE_ON";
            else type = "NONE["+this.type+"]";
            return "TouchEvent:" + type + " (" + component.id + "," + component.value + ")";
        }

        /// <summary>
        /// True for DOWN, ENTER, MOVE and the three drag types. Every other code returns false,
        /// including UP, CLICK, ON and the pinch types.
        /// </summary>
        public static bool IsPositive(int type)
        {
            switch (type)
            {
                case TYPE_DOWN:
                case TYPE_ENTER:
                case TYPE_MOVE:
                case TYPE_DRAG:
                case TYPE_GRID_DRAG:
                case TYPE_CELL_DRAG:
                    return true;
                default:
                    return false;
            }
        }
        
        public bool IsPositive()
        {
            return IsPositive(type);
        }

        /// <summary>
        /// Keeps the reference-based hash from object.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
