/*
 * Holds the result of a hit test, a cross point plus a delta time, and lets it act like a bool. A
 * Hit counts as a hit only when a constructor ran and DeltaTime is not NaN, so NaN marks a miss.
 * Bools convert implicitly into Hits, and the true, false and ! operators let a Hit stand in an if
 * condition.
 */
namespace bririlin.unity.math
{
    public struct Hit
    {
        // メンバ
        private bririlin.unity.type.PointF crossPoint_;
        private float deltaTime_;
        /// <summary>
        /// Only the constructors set this, so in default(Hit) it stays false and that Hit is never
        /// a hit, even though its DeltaTime is 0.
        /// </summary>
        private bool assign_;

        public bririlin.unity.type.PointF CrossPoint
        {
            get
            {
                return this.crossPoint_;
            }
            internal set
            {
                this.crossPoint_ = value;
            }
        }

        public float DeltaTime
        {
            get
            {
                return this.deltaTime_;
            }
            internal set
            {
                this.deltaTime_ = value;
            }
        }

        public bool IsHit
        {
            get
            {
                // Example: new Hit(cross, float.NaN) reports false, while new Hit(cross, 0f)
                // reports true.
                return this.assign_
                   == true
                   && float.IsNaN(this.DeltaTime) == false;
            }
        }// IsHit

        public Hit(bool isHit) : this()
        {
            // A Hit built from a bool has no known point, so all three coordinates are NaN.
            this.CrossPoint = new bririlin.unity.type.PointF(float.NaN, float.NaN, float.NaN);

            if (isHit == true) { this.DeltaTime = 1.00f; }

            else { this.DeltaTime = float.NaN; }

            this.assign_ = true;
        }//Hit(hit)

        public Hit(bririlin.unity.type.PointF cross, float deltaTime = 1.00f) : this()
        {
            this.CrossPoint = cross;
            this.DeltaTime  = deltaTime;
            assign_ = true;
        }//Hit(cross, deltaTime)

        public Hit(float x, float y, float h, float deltaTime) : this()
        {
            this.CrossPoint = new bririlin.unity.type.PointF(x,y,h);
            this.DeltaTime  = deltaTime;
            assign_ = true;
        }//Hit(x, y, h, deltaTime)

        // 型変換
        public static explicit operator bool(Hit hit)
        {
            return hit.IsHit;
        }

        public static implicit operator Hit(bool hit)
        {
            // false becomes a Hit whose DeltaTime is NaN, so converting it back gives false.
            return new Hit(hit);
        }

        public static bool operator true(Hit b)
        {
            return b.IsHit;
        }

        public static bool operator false(Hit b)
        {
            return !b.IsHit;
        }

        public static bool operator !(Hit b)
        {
            return !b.IsHit;
        }
    }
}
