/*
 * Base classes for small views. The non-generic class raises ViewClicked with itself when its
 * button handler runs. The generic class holds a model and calls LoadModel only when a different
 * model is assigned.
 */
using UnityEngine;

namespace FENVIBEX.Common
{
    //this is just a root class to take an event
    public abstract class MiniViewBase : MonoBehaviour
    {
        public delegate void ViewClickedDelegate(MiniViewBase miniView);
        public event ViewClickedDelegate ViewClicked;

        public void OnMiniViewButtonClicked()
        {
            if(ViewClicked != null)
            {
                ViewClicked(this);
            }
        }
    }

    public abstract class MiniViewBase<T> : MiniViewBase
    {
        protected T _model;


        public T Model {
            //we will allow someone to Set this model before having an object
            get
            {
                return this._model;
            }
            set
            {
                // With no model yet, any assignment calls LoadModel, including null. For a
                // non-nullable value type T this test is never true.
                if(_model == null)
                {
                    this._model = value;
                    this.LoadModel();
                }
                else
                {
                    // Assigning a value that Equals the current model leaves it unchanged and
                    // skips the reload.
                    if(_model.Equals(value) == false)
                    {
                        this._model = value;
                        this.LoadModel();
                    }
                }
            }
        }

        protected abstract void LoadModel();
    }
}
