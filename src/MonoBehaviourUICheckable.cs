/*
 * Validates UI hierarchies. A UICheck gathers error strings and a self-valid flag for one target
 * object. Its contains methods require a referenced object to be a strict descendant of that
 * target, and its and methods fold in other checks or conditions. startCheck builds a
 * non-cascading check for this component, passes it to the overridable checkUIValidation, and
 * copies the result into uiValidation. Cascading checks made by checkUI also require every
 * MonoBehaviourUICheckable on the target to pass, and they start those components' own checks
 * lazily.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JDC;

public abstract class MonoBehaviourUICheckable : MonoBehaviourExtend
{
	protected class UICheck
	{
		protected List<string> errors = new List<string>();

		private bool _selfValid = true;

		private bool inCascadeValid;

		private bool _noCascade = true;

		private object something;

		/// <summary>
		/// Resolves the target. Unity's overloaded == reports destroyed objects as null, so a
		/// destroyed target yields null instead of a dead reference.
		/// </summary>
		protected GameObject gameObject
		{
			get
			{
				if (this.something is UnityEngine.Object)
				{
					UnityEngine.Object @object = this.something as UnityEngine.Object;
					if (@object == null)
					{
						return null;
					}
				}
				if (this.something is GameObject)
				{
					return this.something as GameObject;
				}
				if (this.something is Component)
				{
					return (this.something as Component).gameObject;
				}
				if (this.something is UICheck)
				{
					return (this.something as UICheck).gameObject;
				}
				return null;
			}
		}

		/// <summary>
		/// A non-cascading check depends only on failures reported against itself.
		/// </summary>
		public bool isValid
		{
			get
			{
				return this._selfValid && (this._noCascade || this.cascadeValid);
			}
		}

		/// <summary>
		/// A null or destroyed target counts as valid. Iteration stops at the first invalid
		/// component, and its errors are copied in after a header naming the object and the
		/// component's type. The pooled list is released afterwards.
		/// </summary>
		protected bool cascadeValid
		{
			get
			{
				bool result = true;
				if (this.gameObject == null)
				{
					return true;
				}
				// If this getter is entered again during its own iteration, it returns false
				// instead of recursing without end.
				if (!this.inCascadeValid)
				{
					this.inCascadeValid = true;
					List<MonoBehaviourUICheckable> list = ListPool<MonoBehaviourUICheckable>.Get();
					this.gameObject.GetComponents<MonoBehaviourUICheckable>(list);
					using (List<MonoBehaviourUICheckable>.Enumerator enumerator = list.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							MonoBehaviourUICheckable current = enumerator.Current;
							// Components whose check has not run yet are checked now, which also
							// updates their uiValidation field.
							if (current.m_currentCheck == null)
							{
								current.startCheck();
							}
							MonoBehaviourUICheckable.UICheck currentCheck = current.m_currentCheck;
							if (!currentCheck.isValid)
							{
								this.errors.Add(string.Format("子控件 {0} [{1}] has error", this.gameObject.name, current.GetType().Name));
								this.errors.AddRange(currentCheck.errors);
								result = false;
								break;
							}
						}
					}
					this.inCascadeValid = false;
					ListPool<MonoBehaviourUICheckable>.Release(list);
				}
				else
				{
					result = false;
				}
				return result;
			}
		}

		public UICheck(GameObject go, bool noCascade = true)
		{
			this.something = go;
			this._noCascade = noCascade;
		}

		public UICheck(UnityEngine.Component mb, bool noCascade = true)
		{
			this.something = mb;
			this._noCascade = noCascade;
		}

		public MonoBehaviourUICheckable.UICheck containsAll<T>(IEnumerable<T> all) where T : Component
		{
			if (all == null)
			{
				return this;
			}
			foreach (T current in all)
			{
				this.contains(current, string.Empty);
			}
			return this;
		}

		public MonoBehaviourUICheckable.UICheck containsAll(IEnumerable<GameObject> all)
		{
			using (IEnumerator<GameObject> enumerator = all.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					GameObject current = enumerator.Current;
					this.contains(current, string.Empty);
				}
			}
			return this;
		}

		public MonoBehaviourUICheckable.UICheck contains(string reason, GameObject go)
		{
			return this.contains(go, reason);
		}

		/// <summary>
		/// The walk starts at the parent, so passing the target itself fails with "not contains";
		/// containsOrSelf exists for that case. A null go or a destroyed target fails with "need
		/// contains".
		/// </summary>
		public MonoBehaviourUICheckable.UICheck contains(GameObject go, string reason = "goName")
		{
			if (go == null)
			{
				this.reportFailed("need contains " + reason);
			}
			else if (this.gameObject == null)
			{
				this.reportFailed("need contains " + reason);
			}
			else
			{
				Transform transform = go.transform;
				for (transform = transform.parent; transform != null; transform = transform.parent)
				{
					if (transform.gameObject == this.gameObject)
					{
						break;
					}
				}
				if (transform == null)
				{
					this.reportFailed("not contains " + reason);
				}
			}
			return this;
		}

		/// <summary>
		/// Skips the ancestry test when the component lives on the target object itself.
		/// </summary>
		public MonoBehaviourUICheckable.UICheck containsOrSelf(string mbName, Component mb)
		{
			if (mb.gameObject != this.gameObject)
			{
				return this.contains(mbName, mb);
			}
			return this;
		}

		public MonoBehaviourUICheckable.UICheck contains(Component mb, string mbName = "MonoBehaviourName")
		{
			return this.contains(mbName, mb);
		}

		/// <summary>
		/// A present component is checked under its own object's name, so mbName only shows up in
		/// the message when mb is null.
		/// </summary>
		public MonoBehaviourUICheckable.UICheck contains(string mbName, Component mb)
		{
			if (mb != null)
			{
				this.contains(mb.gameObject, mb.gameObject.name);
			}
			else
			{
				this.reportFailed("need contains " + mbName);
			}
			return this;
		}

		/// <summary>
		/// Tests the other check's target for ancestry, then merges its validity and errors. A null
		/// uiCheck is ignored.
		/// </summary>
		public MonoBehaviourUICheckable.UICheck contains(string checkName, MonoBehaviourUICheckable.UICheck uiCheck)
		{
			if (uiCheck != null)
			{
				this.contains(uiCheck.gameObject, checkName);
				this.and(uiCheck);
			}
			return this;
		}

		public string GetAllErrosInString()
		{
			return string.Join("\n", this.errors.ToArray());
		}

		public MonoBehaviourUICheckable.UICheck contains(MonoBehaviourUICheckable.UICheck uiCheck, string checkName = "checkName")
		{
			if (uiCheck != null)
			{
				this.contains(uiCheck.gameObject, checkName);
				this.and(uiCheck);
			}
			return this;
		}

		/// <summary>
		/// The flag is always cleared, but the message is only recorded while the target exists, so
		/// a check on a destroyed target can be invalid with an empty error list.
		/// </summary>
		protected void reportFailed(string reason)
		{
			this._selfValid = false;
			if (this.gameObject != null)
			{
				this.errors.Add(this.gameObject.name + " : " + reason);
			}
		}

		/// <summary>
		/// When the target is null or destroyed, the component test is skipped and nothing fails.
		/// </summary>
		public MonoBehaviourUICheckable.UICheck hasComponent<T>(string compName = "")
		{
			if (this.gameObject && this.gameObject.GetComponent(typeof(T)) == null)
			{
				this.reportFailed("must be " + compName + ":" + typeof(T).Name);
			}
			return this;
		}

		/// <summary>
		/// Reading the other check's isValid may run its cascade; its errors are copied only when
		/// it is invalid.
		/// </summary>
		public MonoBehaviourUICheckable.UICheck and(MonoBehaviourUICheckable.UICheck uiCheck)
		{
			if (!uiCheck.isValid)
			{
				this._selfValid = false;
				this.errors.AddRange(uiCheck.errors);
			}
			return this;
		}

		public MonoBehaviourUICheckable.UICheck and(bool b, string reason)
		{
			if (!b)
			{
				this.reportFailed(reason);
			}
			return this;
		}

		/// <summary>
		/// Lets a check be used directly as a condition, as in if (check).
		/// </summary>
		public static implicit operator bool(MonoBehaviourUICheckable.UICheck uicheck)
		{
			return uicheck.isValid;
		}
	}

	private MonoBehaviourUICheckable.UICheck m_currentCheck;

	/// <summary>
	/// startCheck overwrites this with the latest result, so its inspector value does not survive a
	/// check.
	/// </summary>
	[Tooltip("Tackle to have a UI validation check.  \nIt will keep un tackled if ui check is not ok.")]
	public bool uiValidation;

	protected bool editor_lastIsValid;

	/// <summary>
	/// Unlike startCheck, these factories create cascading checks, which also consult the
	/// components on the target.
	/// </summary>
	protected static MonoBehaviourUICheckable.UICheck checkUI(GameObject something)
	{
		return new MonoBehaviourUICheckable.UICheck(something, false);
	}

	protected static MonoBehaviourUICheckable.UICheck checkUI(Component something)
	{
		return new MonoBehaviourUICheckable.UICheck(something, false);
	}

	/// <summary>
	/// Each call replaces the stored check, and the new check is non-cascading, so only this
	/// component's own rules decide it.
	/// </summary>
	protected MonoBehaviourUICheckable.UICheck startCheck()
	{
		this.m_currentCheck = new MonoBehaviourUICheckable.UICheck(this, true);
		this.checkUIValidation(this.m_currentCheck);
		this.uiValidation = this.m_currentCheck.isValid;
		return this.m_currentCheck;
	}

	protected virtual MonoBehaviourUICheckable.UICheck checkUIValidation(MonoBehaviourUICheckable.UICheck uiCheck)
	{
		return uiCheck;
	}

	protected bool isPrefabItself()
	{
		return false;
	}
}
