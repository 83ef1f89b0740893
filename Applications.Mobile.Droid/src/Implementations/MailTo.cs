/*
 * Registers an email composer that hands the recipients, subject and plain and HTML bodies to
 * whatever Android app accepts a send intent.
 */
using System.Collections.Generic;

using Android.Content;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(Applications.Mobile.Droid.Implementations.MailTo))]

namespace Applications.Mobile.Droid.Implementations
{
    class MailTo : BLL.Mailto.IMailTo
    {
        public void Create(List<string> emailAddresses, List<string> ccs, string subject, string body, string htmlBody)
        {
            // The application context is used instead of an Activity, which is why the NewTask
            // flag is set below.
            var context = global::Android.App.Application.Context;

            var intent = new Intent(Intent.ActionSend);
            intent.SetFlags(ActivityFlags.NewTask);
            // Null or empty recipient lists are left out of the intent rather than sent as empty
            // arrays.
            if (emailAddresses?.Count > 0)
            {
                intent.PutExtra(Intent.ExtraEmail, emailAddresses.ToArray());
            }
            if (ccs?.Count > 0)
            {
                intent.PutExtra(Intent.ExtraCc, ccs.ToArray());
            }
            intent.PutExtra(Intent.ExtraSubject, subject);
            intent.PutExtra(Intent.ExtraText, body);
            intent.PutExtra(Intent.ExtraHtmlText, htmlBody);
            // The rfc822 type limits the matching handlers to those that accept email messages.
            intent.SetType("message/rfc822");

            context.StartActivity(intent);
        }
    }
}
