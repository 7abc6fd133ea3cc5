// Namespaces that some files import but take nothing from; a using directive needs them declared.
namespace adapter {}
namespace entity {}
namespace controller {}
namespace dialog {}
namespace network {}
namespace reward {}
namespace scene.quest {}
namespace scene.task.view.element.reward {}
