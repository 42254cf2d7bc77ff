using System;
using System.Linq;

namespace MathServer {
  internal class TableNavigator: INavigator {
    private TableCellNavigator m_cellNavigator;
    private EquationNavigator m_equationNavigator;

    public TableNavigator(Element root) {
      if(root == null) {
        throw new Exception("Element parameter to TableNavigator constructor should not be null.");
      }
      m_cellNavigator = new TableCellNavigator(root);
    }

    public NavigationMode mode {
      get {
        if(m_equationNavigator != null) {
          return m_equationNavigator.mode;
        }
        return NavigationMode.Table;
      }
    }

    public Element currentElement {
      get {
        if(m_equationNavigator == null) {
          return m_cellNavigator.currentElement;
        }
        return m_equationNavigator.currentElement;
      }
    }

    public Element contextElement {
      get {
        if(m_equationNavigator == null) {
          return m_cellNavigator.currentElement;
        }
        return m_equationNavigator.contextElement;
      }
    }

    public bool Up() {
      if(m_equationNavigator == null) {
        return m_cellNavigator.Up();
      }
      return m_equationNavigator.Up();
    }

    public bool Down() {
      if(m_equationNavigator == null) {
        return m_cellNavigator.Down();
      }
      return m_equationNavigator.Down();
    }

    public bool Right() {
      if(m_equationNavigator == null) {
        return m_cellNavigator.Right();
      }
      return m_equationNavigator.Right();
    }

    public bool Left() {
      if(m_equationNavigator == null) {
        return m_cellNavigator.Left();
      }
      return m_equationNavigator.Left();
    }

    public bool JumpUp() {
      // Table cell navigate does not support jump up (yet), so just move to the
      // current cell and relaunch the equation navigator there.
      if(m_equationNavigator == null) {
        return Up();
      }
      if(!m_cellNavigator.UpWithoutEvents()) {
        Global.events.RaiseNoTablePriorRowEvent();
        return false;
      }
      int index = m_equationNavigator.GetGroupAlignmentIndex();
      m_equationNavigator = new EquationNavigator(m_cellNavigator.currentElement);
      m_equationNavigator.SetCurrentToGroupAlignmentIndex(index);
      Global.events.RaiseOnTableJumpUpEvent();
      return true;
    }

    public bool JumpDown() {
      // Table cell navigate does not support jump down (yet), so just move to the
      // current cell and relaunch the equation navigator there.
      if(m_equationNavigator == null) {
        return Down();
      }
      if(!m_cellNavigator.DownWithoutEvents()) {
        Global.events.RaiseNoTableNextRowEvent();
        return false;
      }
      int index = m_equationNavigator.GetGroupAlignmentIndex();
      m_equationNavigator = new EquationNavigator(m_cellNavigator.currentElement);
      m_equationNavigator.SetCurrentToGroupAlignmentIndex(index);
      Global.events.RaiseOnTableJumpDownEvent();
      return true;
    }

    public bool JumpRight() {
      if(m_equationNavigator == null) {
        return Right();
      }
      return m_equationNavigator.JumpRight();
    }

    public bool JumpLeft() {
      if(m_equationNavigator == null) {
        return Left();
      }
      return m_equationNavigator.JumpLeft();
    }

    public bool JumpToElement(Element e) {
      if(m_equationNavigator == null) {
        return false;
      }
      return m_equationNavigator.JumpToElement(e);
    }

    public bool Home() {
      if(m_equationNavigator == null) {
        return m_cellNavigator.Home();
      }
      return m_equationNavigator.Home();
    }

    public bool End() {
      if(m_equationNavigator == null) {
        return m_cellNavigator.End();
      }
      return m_equationNavigator.End();
    }

    public bool First() {
      if(m_equationNavigator == null) {
        return m_cellNavigator.First();
      }
      return m_equationNavigator.First();
    }

    public bool Last() {
      if(m_equationNavigator == null) {
        return m_cellNavigator.Last();
      }
      return m_equationNavigator.Last();
    }

    public bool NextSection() {
      // Table elements do not contain section tags, so this call can't
      // possibly change the current element.
      return false;
    }

    public bool PriorSection() {
      // Table elements do not contain section tags, so this call can't
      // possibly change the current element.
      return false;
    }

    public bool Enter() {
      if(m_equationNavigator != null) {
        return m_equationNavigator.Enter();
      }
      m_equationNavigator = new EquationNavigator(m_cellNavigator.currentElement);
      Global.events.RaiseOnNavigationModeChangedEvent((int)m_equationNavigator.mode);
      return true;
    }

    public bool Leave() {
      if(m_equationNavigator == null) {
        return false;
      }
      if(m_equationNavigator.Leave()) {
        return true;
      }
      // At this point we were inside an equation but the equation navigator
      // moved back to the top level of the equation and auto destructed itself.
      m_equationNavigator = null;
      Global.events.RaiseOnNavigationModeChangedEvent((int)mode);
      return true;
    }
  }
}
