using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    //유니티 로그 형태로 전송하는 클래스
    internal class ImporterLogger
    {
        /// <summary>
        /// 접두어를 붙인 message로 debug.log 실행
        /// </summary>
        /// <param name="message"></param>
        public void Info(string message) {
            Debug.Log($"{Messages.INFO} {message}");
        }

        /// <summary>
        /// 접두어를 붙인 message로 debug.logError 실행
        /// </summary>
        /// <param name="message"></param>
        public void Error(string message) {
            Debug.LogError($"{Messages.INFO} {message}");
        }

        /// <summary>
        /// Exception 내용을 debug.logError로 실행
        /// </summary>
        /// <param name="exception"></param>
        public void Exception(System.Exception exception) {
            Debug.LogError($"{Messages.Exception}: {exception}");
        }
    }
}
