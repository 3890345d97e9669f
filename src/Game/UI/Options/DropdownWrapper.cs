using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Game.UI.Options
{
  /// <summary>
  /// This Wrapper allows us to use both the TMPro component and the traditional
  /// dropdown component, trus this script can be use to both dropdowns at the
  /// same time.
  /// Is required that you attach this script to the same gameobject in wich the
  /// dropdown is at, so the script can find it.
  /// </summary>

  //Add the RequireComponent tag as descibed in the description if you 
  //want to add this control to the scene through the editor
  public class DropdownWrapper : MonoBehaviour
  {

    /// <summary>
    /// Only one of the two dropdown kinds is expected on the object; if both are present, the base
    /// Dropdown is always used.
    /// </summary>
    internal Dropdown baseDropdown;
    internal TMP_Dropdown tmpDropdown;


    public DropdownEvent onValueChanged 
    {
      get
      {
        EnsureInitialized();
        return _onValueChanged;
      }
    }
    private DropdownEvent _onValueChanged;

    private bool initialized;

    void Awake()
    {
      EnsureInitialized();
    }

    /// <summary>
    /// Lazy setup so other components can use the wrapper before its Awake has run.
    /// </summary>
    void EnsureInitialized()
    {
      if (initialized)
      {
        return;
      }

      baseDropdown = GetComponent<Dropdown>();
      tmpDropdown = GetComponent<TMP_Dropdown>();
      _onValueChanged = new DropdownEvent(baseDropdown != null ? baseDropdown.onValueChanged : null, tmpDropdown != null ? tmpDropdown.onValueChanged : null);
      initialized = true;
    }

    public int value
    {
      set
      {
        EnsureInitialized();

        if (baseDropdown != null)
        {
          baseDropdown.value = value;
        }
        else if (tmpDropdown != null)
        {
          tmpDropdown.value = value;
        }
      }
      get
      {
        EnsureInitialized();

        if (baseDropdown != null)
        {
          return baseDropdown.value;
        }
        else if (tmpDropdown != null)
        {
          return tmpDropdown.value;
        }

        // Returns -1 when neither dropdown component is present.
        return -1;
      }
    }

    /// <summary>
    /// Clears all the options loaded in the dropdown by calling
    /// the options.Clear() API for the corresponding component
    /// </summary>
    public void Clear()
    {
      EnsureInitialized();

      if (baseDropdown != null)
      {
        baseDropdown.options.Clear();
      }
      else if (tmpDropdown != null)
      {
        tmpDropdown.options.Clear();
      }
    }

    /// <summary>
    /// Adds an option to a dropdown
    /// </summary>
    /// <param name="text">The text to be added as an option in the dropdown</param>
    public void AddOption(string text)
    {
      EnsureInitialized();

      if (baseDropdown != null)
      {
        baseDropdown.options.Add(new Dropdown.OptionData(text));
      }
      else if (tmpDropdown != null)
      {
        tmpDropdown.options.Add(new TMP_Dropdown.OptionData(text));
      }
    }

    public void Reset()
    {
    }

    /// <summary>
    /// This class is used to control the events that are being proccesed when the
    /// value of the dropdown changes.
    /// The class can add and remove listeners from the dropdown when needed.
    /// </summary>
    public class DropdownEvent
    {

      public DropdownEvent(Dropdown.DropdownEvent dropdownEvent, TMP_Dropdown.DropdownEvent tmpDropdownEvent)
      {
        this.dropdownEvent = dropdownEvent;
        this.tmpDropdownEvent = tmpDropdownEvent;
      }

      private Dropdown.DropdownEvent dropdownEvent;
      private TMP_Dropdown.DropdownEvent tmpDropdownEvent;

      /// <summary>
      /// Acts on only one event, preferring the base dropdown, to mirror the component choice made
      /// in the wrapper.
      /// </summary>
      public void RemoveAllListeners()
      {
        if (dropdownEvent != null)
        {
          dropdownEvent.RemoveAllListeners();
        }
        else if (tmpDropdownEvent != null)
        {
          tmpDropdownEvent.RemoveAllListeners();
        }
      }

      /// <summary>
      /// Adds a listener to the component based in the kind of dorpdown we are
      /// using: base or TMPro
      /// </summary>
      /// <param name="call">The action to take when the value changes</param>
      public void AddListener(UnityAction<int> call)
      {
        if (dropdownEvent != null)
        {
          dropdownEvent.AddListener(call);
        }
        else if (tmpDropdownEvent != null)
        {
          tmpDropdownEvent.AddListener(call);
        }
      }
    }
  }
}
