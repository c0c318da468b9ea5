using System;
namespace RaldaVio.SDK.Editor.AvatarConversion
{

    //에러시 출력하는 Excepton 의 예외처리를 클래스를 생성
    [Serializable]
    internal class ImportException : Exception
    {
        /// <summary>
        /// Excepton의 ctor로 message를 받아옴
        /// </summary>
        /// <param name="message"></param>
        public ImportException(string message) : base(message) { }
    }
}
