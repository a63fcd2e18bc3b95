/*
 * Carries an integer code and a message between requests by handing one CResult to Current.Session
 * under "SESSION_RESULT" and reading it back later.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Sollevex.Data
{
    public class CResult
    {
        private int _Result;
        private string _Message;

        public CResult()
        {
            
        }
        public CResult(int Result,string Message)
        {
            this._Result = Result;
            this._Message = Message;
        }

        public int Result
        {
            get { return _Result; }
            set { this._Result = value; }
        }
        public string Message
        {
            get { return _Message; }
            set { this._Message = value; }
        }
        public static void CurrentResult(CResult Result)
        {
            Current.Session("SESSION_RESULT",Result);
        }
        /// <summary>
        /// With FreeOnClear the session slot is emptied after the read, so a result is shown once.
        /// When nothing is stored, a new result built from the defaults is returned; a stored value
        /// of another type makes the cast throw.
        /// </summary>
        public static CResult CurrentResult(int DefaultResult, string DefaultMessage, bool FreeOnClear)
        {
            object Result = Current.Session("SESSION_RESULT");

            if (FreeOnClear)
            {
                Current.Session("SESSION_RESULT", null);
            }

            if (Result == null)
            {
                return new CResult(DefaultResult, DefaultMessage);
            }
            else
            {
                return (CResult)Result;
            }
        }


    }
}
