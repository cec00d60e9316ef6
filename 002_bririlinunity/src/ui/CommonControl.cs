/*
 * Numbers application-wide events with sequential Ids and routes fired events to the current
 * application's control instance, whose overridable OnEvent does the handling.
 */
using System.Collections.Generic;

namespace bririlin.unity.ui
{

    /// <summary>
    /// 共通のコントロール
    /// </summary>
    public class CommonControl
    {
        #region Eventリスト

        /// <summary>
        /// Static initializers run in textual order with makeId_ starting at 0, so these five get
        /// values 1 through 5; later RegistId calls continue the sequence.
        /// </summary>
        public static Id EVT_HIDDEN = RegistId();

        public static Id EVT_SLEEP = RegistId();

        public static Id EVT_BROWSER = RegistId();

        public static Id EVT_EXIT = RegistId();

        public static Id EVT_RESUME = RegistId();

        #endregion

        // RegistIdで最後に採番した値
        static int makeId_;

        /// <summary>
        /// The new Id takes its owning type from its constructor's caller, this method, so every Id
        /// made here is keyed under the type reflected for RegistId.
        /// </summary>
        protected static Id RegistId()
        {
            makeId_++;
            return new Id(makeId_);
        }

        /// <summary>
        /// Only non-null keys are added; a repeated key makes Dictionary.Add throw.
        /// </summary>
        public static void DoEvent(Id evtId, int value,
            string key1 = null, object value1 = null,
            string key2 = null, object value2 = null,
            string key3 = null, object value3 = null
            )
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            if (key1 != null)
            {
                param.Add(key1, value1);
            }
            if (key2 != null)
            {
                param.Add(key2, value2);
            }
            if (key3 != null)
            {
                param.Add(key3, value3);
            }
            DoEvent(evtId, value, param);
        }

        public static void DoEvent(Id evtId, int value, Dictionary<string, object> param)
        {
            IApplication.GetCurrentApp().commonControl_.OnEvent(evtId, value, param);
        }

        protected virtual void OnEvent(Id evtId, int value, Dictionary<string, object> param)
        {
        }

        public virtual int ToId<T>(T obj)
        {
            return -1;
        }

        public virtual T FromId<T>(int id)
        {
            return default(T);
        }
    }
}
