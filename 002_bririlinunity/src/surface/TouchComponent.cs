/*
 * Describes one touchable rectangle on a surface: an id and free value that pack into one long
 * key, optional TouchOption flags, and paint position data. SurfaceManagerBase.DoEvents sorts
 * these by GetPriority and offers the touch to the highest first. Check reads option flags after
 * denied ones are removed.
 */
using bririlin.unity.util;

namespace bririlin.unity.surface
{
    public class TouchComponent {
        // Option flags checked with Check: DELAY lets the touch go on to lower components,
        // INTREF_TRANSITION ignores a touch another component took down.
        public const int TOUCH_STATE_DELAY = TouchOption.FLAG_THROUGH;
        public const int TOUCH_STATE_INTREF_TRANSITION = TouchOption.FLAG_CANCEL_COMPONENT;

        /// <summary>
        /// The surface whose DoEvent gets this component when a touch is dispatched.
        /// </summary>
        public SurfaceBase surface_;
        public int id;
        public int x;
        public int y;
        public int width;
        public int height;
        public int value; // ユーザーが自由に使用できる値
        public TouchOption option;
        public int paintX;
        public int paintY;
        public int paintFrame;
        internal bool isLock; // CommandListで生成されたもを変更をかけないようにする
        internal int hasCount; // CommandListで生成されたもの個数
        public bririlin.unity.component.UIComponent component;
        
        public TouchComponent()
        {
            Init();
        }
        /// <summary>
        /// Copies every field except hasCount, which Init leaves at zero. The option is duplicated
        /// so the copy's flags change separately, while surface and component references are
        /// shared. The copy is always locked.
        /// </summary>
        public TouchComponent(TouchComponent copy)
        {
            Init();
            
            this.paintX = copy.paintX;
            this.paintY = copy.paintY;
            this.surface_ = copy.surface_;
            this.id = copy.id;
            this.x = copy.x;
            this.y = copy.y;
            this.width = copy.width;
            this.height = copy.height;
            this.value = copy.value;
            if (copy.option != null) this.option = new TouchOption(copy.option);
            this.paintFrame = copy.paintFrame;
            this.component = copy.component;
            this.isLock = true;
        }
        /// <summary>
        /// Resets to an empty component: id -1, zero rectangle, no option, and paint position
        /// int.MaxValue on both axes.
        /// </summary>
        public void Init()
        {
            paintX = paintY = int.MaxValue;
            surface_ = null;
            id = -1;
            x = 0;
            y = 0;
            width = 0;
            height = 0;
            this.value = 0;
            option = null;
            paintFrame = 0;
            isLock = false;
            hasCount = 0;
            this.component = null;
        }

        public void SetPaint(int x, int y)
        {
            this.paintX = x;
            this.paintY = y;
        }

        public void SetPaint(int x, int y, int frame)
        {
            this.paintX = x;
            this.paintY = y;
            this.paintFrame = frame;
        }

        public long GetKey()
        {
            return TouchComponent.GetKey(this.id, this.value);
        }

        /// <summary>
        /// Packs id and value into one long through BitUtil.Join; GetId and GetValue read them back
        /// through BitUtil.Split.
        /// </summary>
        public static long GetKey(int id, int value)
        {
            return BitUtil.Join(id, value);
        }

        public static int GetId(long key)
        {
            return BitUtil.Split(key)[0];
        }

        public static int GetValue(long key)
        {
            return BitUtil.Split(key)[1];
        }
        
        /// <summary>
        /// True when any bit of the argument is set in option.flag and not in option.denyFlag, and
        /// always false without an option. For example, flag 0b0110 with denyFlag 0b0010 leaves
        /// 0b0100.
        /// </summary>
        public bool Check(int bit) {
            int flag = 0;
            if (option != null) flag = option.flag & ~option.denyFlag;
            return (flag & bit) != 0;
        }
        
        /// <summary>
        /// Starts at 1 and drops to -10 when hasCount is positive. Any T_C, T_CP1 or T_CP2 flag
        /// overrides that, checked in that order so the last match wins: T_C with T_CP2 gives 3.
        /// Higher values get touches first in DoEvents.
        /// </summary>
        public int GetPriority(){
            //  0: Cのみ
            //  1: CP1以外
            //  2: CP1
            //  3: CP2
            int ret = 1;
            if(hasCount > 0) ret = -10;
            if ( option != null) {
                if ((option.flag & TouchOption.T_C) != 0) {
                    ret = 0;
                }
                if ((option.flag & TouchOption.T_CP1) != 0) {
                    ret = 2;
                }
                if ((option.flag & TouchOption.T_CP2) != 0) {
                    ret = 3;
                }
            }
            return ret;
        }
    }
    
}
