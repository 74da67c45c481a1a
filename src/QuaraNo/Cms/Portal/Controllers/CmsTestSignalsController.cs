/*
 * Developer-only test endpoints that exercise the portal's client callback handling. They cover
 * plain JSON round trips that bump a counter, deliberate delays, failures, a 502 and server-sent
 * event (SSE) streams. The JSON actions reject a null model, answer validation errors as JSON, and
 * otherwise echo the model with its counter raised by one. The SSE actions pass
 * HandleWithSseMessages a delegate that pushes CmsClientTaskResult messages through the callback
 * it is given, then holds its thread for a delay or until cancellation. CallbackTestsSse instead
 * produces messages through the monitor execution service and streams them with a
 * SignalHandlerClient, coordinating the two sides with reset events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.Extensions.Logging;
using QuaraNo.Common;
using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Controllers;
using QuaraNo.Cms.MonitorExecution;
using QuaraNo.Cms.Portal.Common;
using QuaraNo.Cms.Requests;
using QuaraNo.Cms.Session;
using QuaraNo.Cms.Signals;
using QuaraNo.Cms.Signals.Models;

namespace QuaraNo.Cms.Portal.Controllers;

public class SessionCultureTestModel
{
   public string Culture { get; set; }
   public string RequestCulture { get; set; }
   public uint? FkSessionCulture { get; set; }

   /// <summary>
   /// BindNever keeps request data from filling this property, so it only holds what code assigns.
   /// </summary>
   [BindNever]
   public CmsRequestedDomainResult DomainMatch { get; set; }
}

/// <summary>
/// The class-level attribute puts every action behind the Developer role.
/// </summary>
[ AuthorizationRequired(CmsAuthorizationRoles.Developer) ]
public class CmsTestSignalsController : CmsRequestContextControllerBase
{
   /// <summary>
   /// Assigned from dependency injection; most exception delegates still use Logger?. when logging.
   /// </summary>
   public readonly ILogger Logger;

   public CmsTestSignalsController(CmsRequestContext requestContext, ILogger<CmsTestSignalsController> logger) : base(requestContext)
   {
      Logger = logger;
   }

   // INFO: Launched from Signals overview
   [ PortalNode(Name = "Callback", Group = CmsPageGroup.Home, Hide = true, Tabgroup = "Testing", Order = 4) ]
   public IActionResult CallbackTests()
   {
      // The view is named by full path because it lives under CmsTest, not a folder named after
      // this controller.
      return View("~/Portal/Views/CmsTest/CallbackTests.cshtml");
   }

   [ AjaxRequest ]
   [ SessionUpdate ]
   [ SessionRequestValidator ]
   public IActionResult CallbackTestsAjax([FromBody] CallbackTestsAjaxModel model)
   {
      // A missing or unreadable body leaves the model null, and that is thrown as an invalid
      // request rather than answered as a validation error.
      if (model == null)
      {
         throw new InvalidRequestException();
      }

      var result = CreateResponse<CallbackTestsAjaxModel>();
      if (!ModelState.IsValid)
      {
         result.SetError(ModelState);
      }
      else
      {
         // Counter is nullable, so a missing value counts as 0: null becomes 1, 4 becomes 5.
         model.Counter = model.Counter.GetValueOrDefault() + 1;

         result.Data = model;
         result.Succes = true;
      }

      return Json(result);
   }

   [ AjaxRequest ]
   [ SessionUpdate ]
   [ SessionRequestValidator ]
   public IActionResult CallbackTestsAjaxWithSse([FromBody] CallbackTestsAjaxModel model)
   {
      // The event-stream check comes before the model checks, so a client that does not accept SSE
      // gets an exception even with a valid body.
      if (!HttpContext.Request.HasAcceptTypeEventStream())
      {
         throw new Exception("SSE not supported");
      }

      if (model == null)
      {
         throw new InvalidRequestException();
      }

      var result = CreateResponse<CallbackTestsAjaxModel>();
      if (!ModelState.IsValid)
      {
         result.SetError(ModelState);

         return Json(result);
      }

      // Each call gets its own name from a fresh Guid and stops with the request-aborted token.
      return this.HandleWithSseMessages(
         HttpContext.RequestAborted,
         $"hold-till-killed-{Guid.NewGuid()}",
         callback: callback =>
         {
            var textMessage = "Wait for a second";

            callback(new CmsClientTaskResult
                     {
                        State = CmsClientTaskState.Processing.ToString(), Message = textMessage, Succes = true
                     });
            // Nothing ever sets this event, so WaitOne(1000) always times out and acts as a fixed
            // one-second blocking pause between the Processing and Done messages.
            var wait = new ManualResetEvent(false);
            wait.WaitOne(1000); // Don't like async

            model.Counter = model.Counter.GetValueOrDefault() + 1;

            callback(new CmsClientTaskResult
                     {
                        Data = model, State = CmsClientTaskState.Done.ToString(), Succes = true
                     });
         },
         exception: ex => { Logger?.LogError(ex, ex.Message); });
   }

   [ AjaxRequest ]
   [ SessionUpdate ]
   [ SessionRequestValidator ]
   public IActionResult CallbackTestsSseRetry(CancellationToken cancellationToken)
   {
      if (!HttpContext.Request.HasAcceptTypeEventStream())
      {
         throw new Exception("SSE not supported");
      }

      return this.HandleWithSseMessages(
         cancellationToken,
         $"hold-till-killed-{Guid.NewGuid()}",
         callback: callback =>
                   {
                      var textMessage =
                         "Sleeping the thread so you have time to kill the server and watch if connections is being reestablished";

                      Logger.LogInformation("Push started with message: " + textMessage);

                      callback(new CmsClientTaskResult
                               {
                                  State = CmsClientTaskState.Processing.ToString(), Message = textMessage, Succes = true
                               });
                      // Set when the connection is dropped from outside, which is the point of the
                      // retry test; until then this push holds its thread.
                      var wait = cancellationToken.WaitHandle; // Don't like async
                      // No Done message follows; the push only ends when the token is cancelled.
                      wait.WaitOne();
                   },
         exception: ex => { Logger?.LogError(ex, ex.Message); });
   }

   [ AjaxRequest ]
   [ SessionUpdate ]
   [ SessionRequestValidator ]
   public IActionResult CallbackTestsRetry([FromBody] CallbackTestsAjaxModel model)
   {
      if (model == null)
      {
         throw new InvalidRequestException();
      }

      var result = CreateResponse<CallbackTestsAjaxModel>();
      if (!ModelState.IsValid)
      {
         result.SetError(ModelState);

         return Json(result);
      }

      // Blocks the request thread for 10 seconds (10000 ms) before answering.
      Thread.Sleep(10000);

      model.Counter = model.Counter.GetValueOrDefault() + 1;

      result.Data = model;
      result.Succes = true;

      return Json(result);
   }

   [ AjaxRequest ]
   [ SessionUpdate ]
   [ SessionRequestValidator ]
   public IActionResult Return502([FromBody] CallbackTestsAjaxModel model)
   {
      // Always fails, and the model is never read; the status comes from the exception type below.
      throw new CmsBadGatewayException();
   }

   /// <summary>
   /// Passes HttpStatusCodes.BadGateway to CmsExceptionBase, which ties this exception to that
   /// status.
   /// </summary>
   public class CmsBadGatewayException : CmsExceptionBase
   {
      public CmsBadGatewayException() : base(HttpStatusCodes.BadGateway)
      {

      }
   }

   [ AjaxRequest ]
   [ SessionUpdate ]
   [ SessionRequestValidator ]
   public IActionResult CallbackTestsAjaxWithWait([FromBody] CallbackTestsAjaxModel model)
   {
      if (model == null)
      {
         throw new InvalidRequestException();
      }

      var result = CreateResponse<CallbackTestsAjaxModel>();
      if (!ModelState.IsValid)
      {
         result.SetError(ModelState);

         return Json(result);
      }

      // Same 10-second blocking pause and counter bump as CallbackTestsRetry.
      Thread.Sleep(10000);

      model.Counter = model.Counter.GetValueOrDefault() + 1;

      result.Data = model;
      result.Succes = true;

      return Json(result);
   }

   [ AjaxRequest ]
   [ SessionUpdate ]
   [ SessionRequestValidator ]
   public IActionResult CallbackTestsAjaxException([FromBody] CallbackTestsAjaxModel model)
   {
      // Always throws a plain exception, so the client's handling of an unhandled server error can
      // be tested.
      throw new Exception("Failed!");
   }

   [ AjaxRequest ]
   [ SessionUpdate ]
   [ SessionRequestValidator ]
   public IActionResult CallbackTestsSse([FromBody] CallbackTestsAjaxModel model, CancellationToken cancellation)
   {
      if (model == null)
      {
         throw new InvalidRequestException();
      }

      // The header is read here but checked after model validation, so validation errors are
      // reported first; both failures are answered as JSON instead of thrown, unlike the other SSE
      // actions.
      var hasAcceptTypeEventStream = HttpContext.Request.HasAcceptTypeEventStream();

      if (!ModelState.IsValid)
      {
         var errorResult = CreateResponse<CallbackTestsAjaxModel>();
         errorResult.SetError(ModelState);

         return Json(errorResult);
      }

      if (!hasAcceptTypeEventStream)
      {
         var errorResult = CreateResponse<CallbackTestsAjaxModel>();
         errorResult.SetError("Can't setup SSE with client");

         return Json(errorResult);
      }

      // Sent one by one after the Started message, each about five seconds after the previous.
      var messages = new List<string>
                     {
                        "Message 1: pending", "Message 2: we are processing something",
                        "Message 3: takes quite long, doesn't it?", "Message 4: Finishing", "Message 5: Clearing resources"
                     };

      var executionService = RequestContext.GetService<ICmsMonitorExecutionService>();

      // waitForClient is set once the SSE connection is up; waitNextMessage paces the loop and is
      // set early only by cancellation.
      var waitForClient = new ManualResetEvent(false);
      var waitNextMessage = new ManualResetEvent(false);
      var client = new SignalHandlerClient
                   {
                      // OnConnected is called after setting up the SSE connection with the client (handling the request). See CreateSignalHandlerAndWaitForMessages
                      OnConnected = () => { waitForClient.Set(); }
                   };

      // Register a callback to be able to notify that a client disconnect
      cancellation.Register(() => { waitNextMessage.Set(); });

      // The action below produces the messages by enqueueing onto client, while this request
      // thread serves the SSE connection further down.
      executionService.ExecuteAsync(new CmsMonitorExecutionSettings
      {
         Identifier = $"CallbackTestsSse", UniqueExecution = false, Action = () =>
         {
            // Wait till client is connected. Otherwise our message queue is getting flushed
            if (!waitForClient.WaitOne(10 * 1000))
            {
               // Gives up after 10 seconds (10 * 1000 ms) without OnConnected.
               throw new Exception("Signal client not connected on time");
            }

            client.Enqueue(new CmsClientTaskResult
                           {
                              Succes = true, State = "Started", Message = "Handling request",
                           });

            // Without cancellation nothing sets the event, so each WaitOne is a full five-second
            // pause, and the five messages take about 25 seconds.
            foreach (var messageItem in messages)
            {
               if (cancellation.IsCancellationRequested)
               {
                  throw new CancelledException();
               }

               waitNextMessage.WaitOne(5000);
               // A ManualResetEvent stays signalled once set, so it is cleared before the next
               // round.
               waitNextMessage.Reset();

               // The second check catches a cancellation that cut the wait short.
               if (cancellation.IsCancellationRequested)
               {
                  throw new CancelledException();
               }

               client.Enqueue(new CmsClientTaskResult
                              {
                                 Succes = true, State = "Started", Message = messageItem
                              });
            }

            // Example: Value "abc" becomes "abc some extra info", Value null becomes " some extra
            // info", Counter null becomes 1, and Moment is moved by AddDay(36).
            client.Enqueue(new CmsClientTaskResult
                           {
                              Succes = true, State = "Done", Data = new CallbackTestsAjaxModel
                                                                   {
                                                                      Value = (model.Value ?? String.Empty) + " some extra info",
                                                                      Counter = model.Counter.GetValueOrDefault() + 1, Moment = model.Moment.AddDay(36)
                                                                   }
                           }
            );
         }, Error = ex =>
                    {
                       // Every failure is logged, including the CancelledException thrown after a
                       // client disconnect.
                       Logger?.LogError(ex, ex.Message);

                       // Only report the error when the disconnect was not made by the client
                       if (client.Handle?.Cancelled != true)
                       {
                          client.Enqueue(new CmsClientTaskResult
                                         {
                                            Succes = false, State = "Error", Error = ex.Message
                                         }
                          );
                       }
                    }
      });

      // Handover control to signals
      client.CreateSignalHandlerAndWaitForMessages(HttpContext, RequestContext, cancellation);

      // No JSON or view follows; what the client receives comes from the signal stream set up
      // above.
      return new EmptyResult();
   }

   // INFO: Launched from other controller
   [ SessionUpdate ]
   [ SessionRequestValidator ]
   public IActionResult ConnectSse(CancellationToken cancel)
   {
      // A dedicated exception type here, where the other SSE actions throw a plain Exception.
      if (!HttpContext.Request.HasAcceptTypeEventStream())
      {
         throw new EventStreamNotSupportedException();
      }

      // Makes sure a session exists before streaming, creating one if the request has none.
      if (!RequestContext.HasSession())
      {
         RequestContext.Session.SetSession();
      }

      return this.HandleWithSseMessages(
         HttpContext.RequestAborted,
         $"{Guid.NewGuid()}",
         callback: callback =>
                   {
                      // Only the abort registration below sets this event, so the push holds its
                      // thread until the client disconnects.
                      var wait = new ManualResetEvent(false); // Don't like async
                      var tokenRegistration = HttpContext.RequestAborted.Register(() => { wait.Set(); });

                      try
                      {
                         // Sends a single Processing message whose Data flags the connection as
                         // established.
                         callback?.Invoke(new CmsClientTaskResult
                                          {
                                             State = CmsClientTaskState.Processing.ToString(),
                                             Data = new { Connected = true },
                                             Succes = true
                                          });

                         wait.WaitOne();
                      }
                      finally
                      {
                         // Disposing in finally unhooks the Set callback whether WaitOne returns
                         // or throws.
                         tokenRegistration.Dispose();
                      }
                   },
         exception: ex => { Logger?.LogError(ex, ex.Message); });
   }
}
