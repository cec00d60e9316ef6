/*
 * Declares shared contracts and constant sets for a Unity-side framework, spread over several
 * namespaces. It holds no logic: only interfaces, enums, integer constants and a delegate-holding
 * struct that other classes implement or switch on. Several enums are bit masks meant to be
 * combined with bitwise OR, while others are plain sequential values.
 */
using System;
using System.Collections.Generic;

namespace java.lang {
    //
    // Summary:
    //     Indicates that the implementing class/interface represents a Runnable.
    public interface JRunnable
    {
        void Run();
    }
}

namespace java.util {
    internal interface IVector {
        /// <summary>
        /// The interface is internal, so only code in the same assembly can implement it or read
        /// this list.
        /// </summary>
        List<object> List { get; }
    }
}

namespace bririlin.unity.ad
{
    public static class AdSize
    {
        /// <summary>
        /// These are plain int constants numbered 0 to 5, not an enum, so any int is accepted where
        /// they are expected.
        /// </summary>
        public const int BANNER = 0;
        public const int FULL_BANNER = 1;
        public const int LEADERBOARD = 2;
        public const int MEDIUM_RECTANGLE = 3;
        public const int SMART_BANNER = 4;
        public const int WIDE_SKYSCRAPER = 5;
    }
}

namespace bririlin.unity.component {
    //
    // Summary:
    //     コンポーネントコンテナインターフェース
    public interface IComponentContainer
    {
        List<UIComponent> Components { get; }

        /// <summary>
        /// The generic return gives the caller back the concrete type passed in, and layer is 0
        /// when omitted.
        /// </summary>
        T AddComponent<T>(T component, UIComponent.DisplayModes mode, int layer = 0) where T : UIComponent;
        //
        // Summary:
        //     指定したコンポーネントを追加する
        //
        // Parameters:
        //   component:
        //     追加するコンポーネント
        //
        // Returns:
        //     追加したコンポーネント
        T AddComponent<T>(T component) where T : UIComponent;
        //
        // Summary:
        //     指定したコンポーネントを削除する
        //
        // Parameters:
        //   component:
        //     削除するコンポーネント
        void RemoveComponent(UIComponent component);
        /// <summary>
        /// Lookups come in generic and Type-based pairs, either by type, by name, or by both.
        /// </summary>
        T GetComponent<T>() where T : UIComponent;
        T[] GetComponents<T>() where T : UIComponent;
        T GetComponent<T>(string name) where T : UIComponent;
        UIComponent GetComponent(Type type);
        UIComponent[] GetComponents(Type type);
        UIComponent GetComponent(Type type, string name);
        UIComponent GetComponent(string name);
    }
}

namespace bririlin.unity.io {
    //
    // Summary:
    //     The RecordStoreListener is an interface whose methods are called by RecordStore when changes are made to a RecordStore object.
    public interface RecordStoreListener {
        bool OnWriteRecordError(java.io.DataOutputStream dos, Exception err);
    }
}

namespace bririlin.unity.mono {
    /// <summary>
    /// Pairs a name with getter and setter delegates. A default instance holds null delegates, and
    /// invoking one throws NullReferenceException.
    /// </summary>
    public struct BririlinFrameworkFieldAccessor {
        public string Name;
        public GetDelegate GetMethod;
        public SetDelegate SetMethod;

        /// <summary>
        /// The getter returns object, so value-type fields come back boxed.
        /// </summary>
        public delegate object GetDelegate();
        public delegate void SetDelegate(object value);
    }
}

namespace bririlin.unity.plugin {
    public interface IContainerPlugin {
        Dictionary<string, object> GetGamePlayData(params string[] args);
        bririlin.unity.util.SecureByteArray GetEncryptionKey();
    }
}

namespace bririlin.unity.plugin {
	public interface IRootPlugin {
		int GetCoin();
		bool CheckCoin(int num);
		bool UseCoin(int num);
	}
}

namespace bririlin.unity.surface {
    public interface TouchValueAccessor {
        /// <summary>
        /// The getter takes a type and an index, but the setter takes only a type and a value, with
        /// no index.
        /// </summary>
        int GetTouchValue(int type, int index);
        void SetTouchValue(int type, int value);
    }
}

namespace bririlin.unity.system.tapjoy.ui {
    public interface ITapjoy {
        void CallBalance();
    }
}

namespace bririlin.unity.ui
{
    //
    // Summary:
    //     位置指定フラグ
    public enum Anchor
    {
        /// <summary>
        /// Horizontal positions use bits 1, 2 and 4, and vertical positions use 16, 32 and 64, so
        /// one of each can be ORed together. For example, TOP_LEFT is 1|16 = 17.
        /// </summary>
        Left = 1,
        Center = 2,
        Right = 4,
        Top = 16,
        Middle = 32,
        Bottom = 64,
        TOP_LEFT = Left | Top
    }

    //
    // Summary:
    //     アプリケーションイベントタイプ
    public enum AppEventType
    {
        /// <summary>
        /// Values run from Hidden = 0 up to ExpireSession = 8 in declaration order.
        /// </summary>
        Hidden = 0,
        Sleep,
        Browser,
        Exit,
        Resume,
        OnStop,
        OnPause,
        OnPowerOff,
        ExpireSession
    }

    //
    // Summary:
    //     起動フラグ
    [Flags]
    public enum BootFlags
    {
        /// <summary>
        /// Default is 1, not 0, so a value of 0 has no name. Combined values such as Trial|AdMob =
        /// 6 are tested per bit.
        /// </summary>
        Default = 1,
        Trial = 2,
        AdMob = 4,
        OpenAppliPurchasing = 8,
        OpenPointPurchasing = 16,
        BackToRoot = 32,
        OpenMonthlyPurchasing = 64
    }
    //
    // Summary:
    //     キーコードの列挙体
    [Flags]
    public enum Keys
    {
        /// <summary>
        /// None is -1, which has all bits set, so ANDing any key with None gives a nonzero result.
        /// </summary>
        None = -1,
        /// <summary>
        /// The direction bits are not in declaration order: Left is 2^16, Up is 2^17, Right is 2^18
        /// and Down is 2^19.
        /// </summary>
        Left = 65536,
        Right = 262144,
        Up = 131072,
        Down = 524288,
        Select = 1048576,
        Num0 = 1,
        Num1 = 2,
        Num2 = 4,
        Num3 = 8,
        Num4 = 16,
        Num5 = 32,
        Num6 = 64,
        Num7 = 128,
        Num8 = 256,
        Num9 = 512,
        Pound = 2048,
        Asterisk = 1024,
        Soft1 = 2097152,
        Soft2 = 4194304,
        Soft3 = 8388608,
        Soft4 = 16777216,
        User1 = 33554432,
        User2 = 67108864,
        User3 = 134217728,
        User4 = 268435456,
        User5 = 536870912,
        User6 = 1073741824,
        /// <summary>
        /// BBack is the sign bit, int.MinValue.
        /// </summary>
        BBack = -2147483648,
        /// <summary>
        /// 32769 is 32768 + 1, so a mask holding Back also tests positive for Num0.
        /// </summary>
        Back = 32769
    }

    //
    // Summary:
    //     WebBoxの設定フラグ
    [Flags]
    public enum WebBoxFlags
    {
        Old = 1,
        Gree = 2
    }
}

namespace bririlin.unity.util
{
    //
    // Summary:
    //     シリアライザブル
    public interface ISerializable
    {
        void Serialize(java.io.OutputStream stream);
        void Deserialize(java.io.InputStream stream);
    }

    //
    // Summary:
    //     テキストシリアライザブルインタフェース
    public interface ITextSerializable
    {
        string Pack();
        void UnPack(string source);
    }
}

namespace bririlin.unity.type
{
    //
    // Summary:
    //     位置指定
    public enum Alignment
    {
        /// <summary>
        /// These values run sequentially from 0 to 4 and are not bit flags, so only one can be
        /// chosen at a time, unlike Anchor.
        /// </summary>
        None = 0,
        Left,
        Top,
        Right,
        Bottom
    }
}

namespace bririlin.unity.util
{
    //
    // Summary:
    //     ログ受け取りインターフェース
    //
    // Synopsis:
    //     操作ログの記録先をLoggerと連結させるために使用する。
    public interface LogListener
    {
        //
        // Summary:
        //     ログを受信
        //
        // Parameters:
        //   log:
        //     受け取った操作ログ
        void OnRecvLog(string log);
    }
}

namespace dalviren.bsp {
	public interface IBspObject {
		/// <summary>
		/// This follows the try pattern, and the out rect must be assigned even when the method
		/// returns false.
		/// </summary>
		bool GetBspRect(out UnityEngine.Rect rect);
		BspKey GetBspKey();
		void SetBspKey(BspKey key);
	}
}
