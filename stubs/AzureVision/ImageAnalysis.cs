// Stands for Azure.AI.Vision.ImageAnalysis (Azure AI Vision: people detection and OCR, a cloud
// service that is not served here and not reachable). The credential and response types are the
// served Azure.Core's. The stand-in gives no answer: AnalyzeAsync returns no response (null),
// which the callers already take as "nothing found".
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Azure;

namespace Azure.AI.Vision.ImageAnalysis
{
    [Flags]
    public enum VisualFeatures
    {
        People = 1,
        Read = 2
    }

    public class ImageBoundingBox
    {
        public int X { get; }
        public int Y { get; }
        public int Width { get; }
        public int Height { get; }
    }

    public class DetectedPerson
    {
        public ImageBoundingBox BoundingBox { get; }
    }

    public class PeopleResult
    {
        public IReadOnlyList<DetectedPerson> Values { get; }
    }

    public class DetectedTextLine
    {
        public string Text { get; }
    }

    public class DetectedTextBlock
    {
        public IReadOnlyList<DetectedTextLine> Lines { get; }
    }

    public class ReadResult
    {
        public IReadOnlyList<DetectedTextBlock> Blocks { get; }
    }

    public class ImageAnalysisResult
    {
        public PeopleResult People { get; }
        public ReadResult Read { get; }
    }

    public class ImageAnalysisClient
    {
        public ImageAnalysisClient(Uri inEndpoint, AzureKeyCredential inCredential)
        {
        }

        /// <summary>
        /// The service cannot be reached: no response.
        /// </summary>
        public Task<Response<ImageAnalysisResult>> AnalyzeAsync(BinaryData inImage, VisualFeatures inFeatures)
        {
            return Task.FromResult<Response<ImageAnalysisResult>>(null);
        }
    }
}
