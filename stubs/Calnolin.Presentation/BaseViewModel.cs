// Stand-in for the application framework's WPF part (Calnolin.Presentation): the base of the view models; it raises
// the notifications and confirmations that its view shows, and validates itself with its own rules (OnValidate).
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using Calnolin.Validation;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Calnolin.Presentation
{
    public class BaseViewModel : PropertyStorage, INotificationRequestProvider, IConfirmationRequestProvider
    {
        public BaseViewModel()
        {
            Validator = new Validator(OnValidate);
        }

        public InteractionRequest<Notification> NotificationRequest { get; } = new InteractionRequest<Notification>();

        public InteractionRequest<Confirmation> ConfirmationRequest { get; } = new InteractionRequest<Confirmation>();

        public Validator Validator { get; }

        protected virtual IEnumerable<ValidationResult> OnValidate(CancellationToken token)
        {
            return Enumerable.Empty<ValidationResult>();
        }
    }
}

namespace Calnolin.Validation
{
    /// <summary>
    /// Runs the rules and keeps the results that are not valid.
    /// </summary>
    public class Validator : System.ComponentModel.INotifyPropertyChanged
    {
        private readonly System.Func<CancellationToken, IEnumerable<ValidationResult>> _rules;
        private IReadOnlyList<ValidationResult> _errors = new List<ValidationResult>();

        public Validator(System.Func<CancellationToken, IEnumerable<ValidationResult>> rules)
        {
            _rules = rules;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public IReadOnlyList<ValidationResult> Errors => _errors;

        public bool IsValid => _errors.Count == 0;

        public void Validate()
        {
            _errors = _rules(CancellationToken.None).Where(r => !r.IsValid).ToList();
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(Errors)));
        }
    }
}
