namespace bririlin.unity.licensing
{
    public class LicenseChecker : object
    {
        private const string BASE64_PUBLIC_KEY = "YOUR_BASE64_PUBLIC_KEY";
        public const int STATE_CHECKING = 0;
        public const int STATE_RECEIVED = 1;
        public const int RESULT_APPLICATION_ERROR = 0;
        public const int RESULT_ALLOW = 1;
        public const int RESULT_DONT_ALLOW = 2;
        public const int RESULT_LICENSING = 3;
        public const int RESPONSE_LICENSED = 0;
        public const int RESPONSE_NOT_LICENSED = 1;
        public const int RESPONSE_LICENSED_OLD_KEY = 2;
        public const int RESPONSE_ERROR_NOT_MARKET_MANAGED = 3;
        public const int RESPONSE_ERROR_SERVER_FAILURE = 4;
        public const int RESPONSE_ERROR_OVER_QUOTA = 5;
        public const int RESPONSE_ERROR_CONTACTING_SERVER = 257;
        public const int RESPONSE_ERROR_INVALID_PACKAGE_NAME = 258;
        public const int RESPONSE_ERROR_NON_MATCHING_UID = 259;
        private int mnState;
        private int mnResult;
        private int mnResponseCode;
        private string msErrorCode;

        public LicenseChecker()
            : base()
        {
            this.mnState = 0;
            this.mnResult = 2;
        }

        public void DoCheck()
        {
            this.mnState = 0;
            this.mnResult = 2;

            // 模拟许可证验证请求
            this.mnResponseCode = int.MaxValue;

            // 模拟处理时间
            java.lang.JThread.Sleep(200L);

            this.mnState = 1;
            this.mnResult = 1; // RESULT_ALLOW
        }

        public int GetState()
        {
            return this.mnState;
        }

        public int GetResult()
        {
            return this.mnResult;
        }

        public string GetErrorCode()
        {
            return this.msErrorCode;
        }

        public int GetResponseCode()
        {
            return this.mnResponseCode;
        }

        public void OnDestroy()
        {
        }
    }
}
