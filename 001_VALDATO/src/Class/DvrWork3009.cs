namespace VALDATO.Class
{
    /// <summary>
    ///9채널 프로젝트
    /// </summary>
    public class DvrWork3009 : DvrWork3016
    {
        /// <summary>
        /// 사용할 수 있는 채널 수
        /// </summary>
        public override int NumberOfChannels
        { get { return 9; } }
        /// <summary>
        /// Overrides the code inherited from DvrWork3016 so this 9-channel model reports its own
        /// machine code.
        /// </summary>
        public override string MachineCode
        { get { return "2235"; } }
    }
}
