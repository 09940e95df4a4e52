// Stands for Forge.OpenAI, a client of the OpenAI cloud service (not served here, and the service
// is not reachable from this installation). The stand-in registers a chat-completion service
// that gives no answer: every request comes back unsuccessful with an error message, error
// response and exception, which is the failure the callers already handle.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Forge.OpenAI.Authentication;
using Forge.OpenAI.Interfaces.Services;
using Forge.OpenAI.Models.ChatCompletions;
using Forge.OpenAI.Models.Common;
using Forge.OpenAI.Models.Shared;
using Forge.OpenAI.Settings;
using Microsoft.Extensions.DependencyInjection;

namespace Forge.OpenAI.Interfaces { internal static class NamespacePlaceholder { } }
namespace Forge.OpenAI.Interfaces.ApiClients { internal static class NamespacePlaceholder { } }

namespace Forge.OpenAI.Authentication
{
    public class AuthenticationInfo
    {
        public AuthenticationInfo(string ApiKey, string Organization)
        {
            this.ApiKey = ApiKey;
            this.Organization = Organization;
        }

        public string ApiKey { get; }
        public string Organization { get; }
    }
}

namespace Forge.OpenAI.Settings
{
    public class OpenAIOptions
    {
        public AuthenticationInfo AuthenticationInfo { get; set; }
    }
}

namespace Forge.OpenAI
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Registers the chat service (the stand-in that gives no answer) as IOpenAIService.
        /// </summary>
        public static IServiceCollection AddForgeOpenAI(this IServiceCollection inServices, Action<OpenAIOptions> inConfigure)
        {
            OpenAIOptions options = new OpenAIOptions();
            inConfigure?.Invoke(options);
            // The filled options are dropped here, so the API key and organization reach no
            // service. Forge.OpenAI's registration uses them to authenticate its calls.
            return inServices.AddSingleton<IOpenAIService>(new UnreachableOpenAIService());
        }
    }

    internal class UnreachableOpenAIService : IOpenAIService, IChatCompletionService
    {
        public IChatCompletionService ChatCompletionService => this;

        public Task<HttpOperationResult<ChatCompletionResponse>> GetAsync(ChatCompletionRequest inRequest, CancellationToken inToken = default)
        {
            // The request, with its messages and model, is ignored and nothing is sent.
            // Forge.OpenAI's chat service posts the request to the OpenAI API and returns the
            // answer as Result.
            const string message = "The OpenAI service cannot be reached from this installation; no answer was made.";
            return Task.FromResult(new HttpOperationResult<ChatCompletionResponse>(new InvalidOperationException(message), message));
        }
    }
}

namespace Forge.OpenAI.Interfaces.Services
{
    public interface IChatCompletionService
    {
        Task<HttpOperationResult<ChatCompletionResponse>> GetAsync(ChatCompletionRequest inRequest, CancellationToken inToken = default);
    }

    public interface IOpenAIService
    {
        IChatCompletionService ChatCompletionService { get; }
    }
}

namespace Forge.OpenAI.Models.Shared
{
    /// <summary>
    /// The callers use all five spellings.
    /// </summary>
    public enum ResponseFormats
    {
        Text,
        Json,
        JsonObject = Json,
        Json_Object = Json,
        json_object = Json
    }
}

namespace Forge.OpenAI.Models.Common
{
    public class ErrorDetail
    {
        public string Message { get; set; }

        public override string ToString() => Message;
    }

    public class ErrorResponse
    {
        public ErrorDetail Error { get; set; }

        public override string ToString() => Error?.ToString();
    }

    public class HttpOperationResult<T>
    {
        public HttpOperationResult(Exception inException, string inErrorMessage)
        {
            Exception = inException;
            ErrorMessage = inErrorMessage;
            ErrorResponse = new ErrorResponse { Error = new ErrorDetail { Message = inErrorMessage } };
        }

        /// <summary>
        /// The only constructor always sets both Exception and ErrorResponse, so this is false for
        /// every result made in this stub and Result stays null. The library's results can succeed
        /// and carry a Result.
        /// </summary>
        public bool IsSuccess => Exception == null && ErrorResponse == null;
        public T Result { get; }
        public Exception Exception { get; }
        public string ErrorMessage { get; }
        public ErrorResponse ErrorResponse { get; }
    }
}

namespace Forge.OpenAI.Models.ChatCompletions
{
    public class ChatMessage
    {
        public ChatMessage(string inRole, string inContent)
        {
            Role = inRole;
            Content = inContent;
        }

        public static ChatMessage CreateFromUser(string inContent) => new ChatMessage("user", inContent);

        public string Role { get; }
        public string Content { get; set; }

        /// <summary>
        /// Content given as parts instead of one text; null when the content is text.
        /// </summary>
        public IEnumerable<ChatMessageContentPart> ContentAsList { get; set; }
    }

    public class ChatMessageContentPart
    {
        public string Text { get; set; }
    }

    public class ChatCompletionRequest
    {
        public ChatCompletionRequest()
        {
        }

        public ChatCompletionRequest(ChatMessage inMessage)
        {
            Messages.Add(inMessage);
        }

        public ChatCompletionRequest(IEnumerable<ChatMessage> inMessages)
        {
            Messages.AddRange(inMessages);
        }

        public List<ChatMessage> Messages { get; set; } = new List<ChatMessage>();
        public string Model { get; set; }
        public ResponseFormats SetResponseFormatWithEnum { get; set; }
    }

    public class ChatChoice
    {
        public ChatMessage Message { get; set; }
    }

    public class ChatCompletionResponse
    {
        public List<ChatChoice> Choices { get; set; } = new List<ChatChoice>();
    }
}
