/*
 * Holds one trial's progress and builds its explanation text from the shared trial table.
 * Serialize and Deserialize handle the same seven fields in the same order, which the stream
 * format depends on. read_ is neither written nor read by them.
 */
using System;
using java.io;
using bririlin.unity.util;
using data;
using main;

namespace game
{
    public class TrialEvent : ISerializable
    {
        public int id_;
        public bool achieve_;
        public int medal_;
        public int terms_;
        public int count_;
        public int day_;
        public bool new_;
        public bool read_;

        public TrialEvent()
        {
        }

        public void Deserialize(InputStream stream)
        {
            id_ = StreamUtil.ReadInt(stream);
            achieve_ = StreamUtil.ReadBoolean(stream);
            medal_ = StreamUtil.ReadInt(stream);
            terms_ = StreamUtil.ReadInt(stream);
            count_ = StreamUtil.ReadInt(stream);
            day_ = StreamUtil.ReadInt(stream);
            new_ = StreamUtil.ReadBoolean(stream);
        }

        public void Serialize(OutputStream stream)
        {
            StreamUtil.WriteInt(stream, id_);
            StreamUtil.WriteBoolean(stream, achieve_);
            StreamUtil.WriteInt(stream, medal_);
            StreamUtil.WriteInt(stream, terms_);
            StreamUtil.WriteInt(stream, count_);
            StreamUtil.WriteInt(stream, day_);
            StreamUtil.WriteBoolean(stream, new_);
        }

        public TrialData GetData()
        {
            AppData apdat = AppData.GetInstance();
            // id_ indexes trialData_ directly, so it must be a valid index.
            return apdat.trialData_[id_];
        }

        /// <summary>
        /// Uses the second explanation when terms_ &gt; 1 and that text is non-empty. It then
        /// inserts the remaining count while the trial is unachieved, and the total once achieved;
        /// terms 10 with count 3 gives "7".
        /// </summary>
        public string GetExplain()
        {
            TrialData td = GetData();
            string exp = td.explains_[0];
            if (terms_ > 1 && td.explains_[1].Length > 0)
            {
                exp = td.explains_[1];
            }
            int c = terms_;
            if (!achieve_)
            {
                c = terms_ - count_;
            }
            return StringUtil.Replace(exp, c.ToString());
        }
    }
}
