/*
 * Holds a single static flag, IsTest, which defaults to false.
 */
namespace com.zalbevia.educationdepartment.audiocut
{
    /// <summary>
    /// 音频剪切演示的开关
    /// </summary>
    public class AudioCutDemo
    {
        public static bool IsTest;
    }
}
