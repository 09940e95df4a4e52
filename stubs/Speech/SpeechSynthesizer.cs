// Stands for Microsoft.CognitiveServices.Speech (Azure text-to-speech: a cloud service with a
// native library, not served here and not reachable). The stand-in gives no answer: it lists no
// voices, and a synthesis is cancelled at once (SynthesisCanceled, Reason Canceled, no audio),
// which the callers already show as a cancelled run.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.CognitiveServices.Speech.Audio { internal static class NamespacePlaceholder { } }
namespace Microsoft.CognitiveServices.Speech.Transcription { internal static class NamespacePlaceholder { } }

namespace Microsoft.CognitiveServices.Speech
{
    public enum ResultReason
    {
        Canceled,
        SynthesizingAudioCompleted
    }

    public class SpeechConfig
    {
        private SpeechConfig()
        {
        }

        public static SpeechConfig FromSubscription(string inKey, string inRegion)
        {
            return new SpeechConfig();
        }

        public string SpeechSynthesisLanguage { get; set; }
        public string SpeechSynthesisVoiceName { get; set; }
    }

    public class VoiceInfo
    {
        public string Name { get; }
        public string LocalName { get; }
        public string Locale { get; }
    }

    public class SynthesisVoicesResult
    {
        public IReadOnlyCollection<VoiceInfo> Voices { get; } = new List<VoiceInfo>();
    }

    public class SpeechSynthesisResult
    {
        internal SpeechSynthesisResult(ResultReason inReason)
        {
            Reason = inReason;
        }

        public ResultReason Reason { get; }
        public byte[] AudioData { get; }
        public TimeSpan AudioDuration { get; }
        public string ResultId { get; } = Guid.NewGuid().ToString("N");
    }

    public class SpeechSynthesisEventArgs : EventArgs
    {
        internal SpeechSynthesisEventArgs(SpeechSynthesisResult inResult)
        {
            Result = inResult;
        }

        public SpeechSynthesisResult Result { get; }
    }

    public class SpeechSynthesizer
    {
        public SpeechSynthesizer(SpeechConfig inConfig)
        {
        }

        public event EventHandler<SpeechSynthesisEventArgs> SynthesisStarted;
        public event EventHandler<SpeechSynthesisEventArgs> Synthesizing;
        public event EventHandler<SpeechSynthesisEventArgs> SynthesisCompleted;
        public event EventHandler<SpeechSynthesisEventArgs> SynthesisCanceled;

        /// <summary>
        /// The service cannot be reached: no voices.
        /// </summary>
        public Task<SynthesisVoicesResult> GetVoicesAsync()
        {
            return Task.FromResult(new SynthesisVoicesResult());
        }

        /// <summary>
        /// The service cannot be reached: the synthesis is cancelled, with no audio.
        /// </summary>
        public Task<SpeechSynthesisResult> StartSpeakingTextAsync(string inText)
        {
            SpeechSynthesisResult result = new SpeechSynthesisResult(ResultReason.Canceled);
            SynthesisCanceled?.Invoke(this, new SpeechSynthesisEventArgs(result));
            return Task.FromResult(result);
        }
    }
}
